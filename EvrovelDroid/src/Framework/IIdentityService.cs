/*
 * The contract for account handling. It covers silent sign-in, and sign-in by email and password,
 * Facebook, Google or Apple. It also covers account creation, changing the email or password,
 * password reset, sign-out and email verification. The Is…Available and Can… properties report
 * which of these the current setup allows.
 */
using System.Threading.Tasks;

namespace Evrovel.Framework
{
    /// <summary>
    /// Signs the user in and out and manages the account.
    /// </summary>
    public interface IIdentityService
    {
        /// <summary>
        /// Async, unlike the flags below, so an implementation may fetch a fresh token before
        /// answering.
        /// </summary>
        Task<string> GetCurrentUserIDToken();
        string IdentityProvider { get; }
        bool IsAppleAuthAvailable { get; }
        bool IsFacebookAuthAvailable { get; }
        bool IsGoogleAuthAvailable { get; }
        bool CanUpdateEmail { get; }
        bool CanUpdatePassword { get; }
        bool CanResetPassword { get; }
        Task<IdentifyResult> SilentLogin();
        Task<IdentifyResult> LoginWithEmailPassword(string email, string password);
        Task<IdentifyResult> LoginWithFacebook();
        Task<IdentifyResult> LoginWithGoogle();
        Task<IdentifyResult> LoginWithApple();
        Task<IdentifyResult> CreateUserAccount(string email, string password);
        Task<IdentifyResult> UpdateEmail(string newEmail, string password);
        Task<IdentifyResult> UpdatePassword(string oldPassword, string newPassword);
        Task<IdentifyResult> ResetPassword(string email);
        /// <summary>
        /// Logout and ResendVerificationEmail return at once, while the other account operations
        /// are awaited.
        /// </summary>
        IdentifyResult Logout();
        Task<bool> IsEmailVerified();
        IdentifyResult ResendVerificationEmail();
    }
}
