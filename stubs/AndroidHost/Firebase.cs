// Stand-in for Firebase, Firebase.Auth and Firebase.Analytics (Xamarin.Firebase.*, not served here), and for the
// Play services task that Firebase Auth answers with (Xamarin.GooglePlayServices.Tasks): accounts kept in memory,
// and analytics written to AndroidHost.Host.AnalyticsLog. Sign-in is not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost;
using Android.Content;
using Android.OS;

namespace Firebase
{
    public class FirebaseException : Exception
    {
        public FirebaseException(string message) : base(message)
        {
        }

        public string LocalizedMessage => Message;
    }
}

namespace Firebase.Auth
{
    public class FirebaseAuthException : FirebaseException
    {
        public FirebaseAuthException(string message) : base(message)
        {
        }
    }

    public class FirebaseAuthUserCollisionException : FirebaseAuthException
    {
        public FirebaseAuthUserCollisionException(string message) : base(message)
        {
        }
    }

    public class FirebaseAuthInvalidCredentialsException : FirebaseAuthException
    {
        public FirebaseAuthInvalidCredentialsException(string message) : base(message)
        {
        }
    }

    public class FirebaseAuthInvalidUserException : FirebaseAuthException
    {
        public FirebaseAuthInvalidUserException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The accounts of the app's Firebase project, and the one signed in on this device.
    /// </summary>
    public class FirebaseAuth
    {
        private readonly List<Account> _accounts = new List<Account>();

        public static FirebaseAuth Instance { get; } = new FirebaseAuth();

        public FirebaseUser CurrentUser { get; private set; }

        public Task<AuthResult> CreateUserWithEmailAndPasswordAsync(string email, string password)
        {
            lock (_accounts)
            {
                if (FindByEmail(email) != null)
                {
                    throw new FirebaseAuthUserCollisionException("The email address is already in use by another account.");
                }
                // Firebase rejects a malformed email with FirebaseAuthInvalidCredentialsException
                // and a password shorter than six characters with
                // FirebaseAuthWeakPasswordException. This stub stores any email and password.
                var account = new Account { Email = email, Password = password, Provider = "password" };
                _accounts.Add(account);
                return SignIn(account, true);
            }
        }

        public Task<AuthResult> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            lock (_accounts)
            {
                var account = FindByEmail(email) ?? throw new FirebaseAuthInvalidUserException("There is no user record corresponding to this identifier. The user may have been deleted.");
                if (account.Password != password)
                {
                    throw new FirebaseAuthInvalidCredentialsException("The password is invalid or the user does not have a password.");
                }
                return SignIn(account, false);
            }
        }

        /// <summary>
        /// One account for each provider account; the first sign-in makes it.
        /// </summary>
        public Task<AuthResult> SignInWithCredentialAsync(AuthCredential credential)
        {
            lock (_accounts)
            {
                // A provider credential is matched on its token text. So a new Facebook or Google
                // token makes a new account here, whereas Firebase verifies the token and maps it
                // to the same user each time.
                var account = _accounts.FirstOrDefault(a => a.Provider == credential.Provider && a.ProviderAccount == credential.Account);
                var isNew = account == null;
                if (isNew)
                {
                    account = new Account { Provider = credential.Provider, ProviderAccount = credential.Account };
                    _accounts.Add(account);
                }
                return SignIn(account, isNew);
            }
        }

        public Task SendPasswordResetEmailAsync(string email)
        {
            if (FindByEmail(email) == null)
            {
                throw new FirebaseAuthInvalidUserException("There is no user record corresponding to this identifier. The user may have been deleted.");
            }
            Host.SentMail.Add(("password reset", email));
            return Task.CompletedTask;
        }

        public void SignOut() => CurrentUser = null;

        internal void MarkVerified(string email) => FindByEmail(email).EmailVerified = true;

        internal Account FindByEmail(string email) => _accounts.FirstOrDefault(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));

        private Task<AuthResult> SignIn(Account account, bool isNew)
        {
            account.SignedInAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            CurrentUser = new FirebaseUser(account);
            return Task.FromResult(new AuthResult { User = CurrentUser, AdditionalUserInfo = new AdditionalUserInfo { IsNewUser = isNew } });
        }

        internal class Account
        {
            public string Uid { get; } = Guid.NewGuid().ToString("N").Substring(0, 28);
            public string Email { get; set; }
            public string Password { get; set; }
            public string Provider { get; set; }
            public string ProviderAccount { get; set; }
            public bool EmailVerified { get; set; }
            public long SignedInAt { get; set; }
            public GetTokenResult Token { get; set; }
        }
    }

    public class AuthResult
    {
        public FirebaseUser User { get; internal set; }
        public AdditionalUserInfo AdditionalUserInfo { get; internal set; }
    }

    public class AdditionalUserInfo
    {
        public bool IsNewUser { get; internal set; }
    }

    public interface IUserInfo
    {
        string ProviderId { get; }
    }

    /// <summary>
    /// The signed-in user. IsEmailVerified is read at sign-in and again on ReloadAsync.
    /// </summary>
    public class FirebaseUser
    {
        private readonly FirebaseAuth.Account _account;

        internal FirebaseUser(FirebaseAuth.Account account)
        {
            _account = account;
            IsEmailVerified = account.EmailVerified;
        }

        public string Uid => _account.Uid;
        public string Email => _account.Email;
        /// <summary>
        /// Firebase fills DisplayName and PhotoUrl from the provider's profile, for instance after
        /// a Google sign-in; this stub always gives null.
        /// </summary>
        public string DisplayName => null;
        public Android.Net.Uri PhotoUrl => null;
        public bool IsEmailVerified { get; private set; }

        /// <summary>
        /// The provider signed in with: password, facebook.com or google.com.
        /// </summary>
        public IList<IUserInfo> ProviderData => new IUserInfo[] { new ProviderInfo { ProviderId = _account.Provider } };

        public Task ReloadAsync()
        {
            IsEmailVerified = _account.EmailVerified;
            return Task.CompletedTask;
        }

        /// <summary>
        /// The same token until it expires, Host.IdTokenLifetime after it was issued; a new one
        /// comes over the network after Host.IdTokenRefreshTime.
        /// </summary>
        public Android.Gms.Tasks.Task GetIdToken(bool forceRefresh)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            if (forceRefresh || _account.Token == null || _account.Token.ExpirationTimestamp <= now)
            {
                var token = _account.Token = new GetTokenResult { Token = Guid.NewGuid().ToString("N"), AuthTimestamp = _account.SignedInAt,
                    IssuedAtTimestamp = now, ExpirationTimestamp = now + (long)Host.IdTokenLifetime.TotalSeconds };
                return new Android.Gms.Tasks.Task(Task.Delay(Host.IdTokenRefreshTime).ContinueWith(_ => (Java.Lang.Object)token));
            }
            return new Android.Gms.Tasks.Task(Task.FromResult<Java.Lang.Object>(_account.Token));
        }

        internal void BackdateSignIn(TimeSpan age) => _account.SignedInAt -= (long)age.TotalSeconds;

        /// <summary>
        /// Firebase's SendEmailVerification returns a Task that completes when the mail has been
        /// sent and can fail. Here it returns nothing and only records the mail in Host.SentMail.
        /// </summary>
        public void SendEmailVerification() => Host.SentMail.Add(("verification", Email));

        /// <summary>
        /// Firebase may refuse this with FirebaseAuthRecentLoginRequiredException when the last
        /// sign-in is too old. This stub never does, and changes the address at once.
        /// </summary>
        public Task UpdateEmailAsync(string email)
        {
            if (FirebaseAuth.Instance.FindByEmail(email) != null)
            {
                throw new FirebaseAuthUserCollisionException("The email address is already in use by another account.");
            }
            _account.Email = email;
            _account.EmailVerified = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Unlike Firebase, no recent-login check is made here and no minimum password length
        /// applies.
        /// </summary>
        public Task UpdatePasswordAsync(string password)
        {
            _account.Password = password;
            return Task.CompletedTask;
        }

        private class ProviderInfo : IUserInfo
        {
            public string ProviderId { get; set; }
        }
    }

    public class GetTokenResult : Java.Lang.Object
    {
        public string Token { get; internal set; }

        /// <summary>
        /// The time of sign-in, in seconds since 1970, as are the token's issue and expiry.
        /// </summary>
        public long AuthTimestamp { get; internal set; }
        public long IssuedAtTimestamp { get; internal set; }
        public long ExpirationTimestamp { get; internal set; }
    }

    public class AuthCredential
    {
        internal AuthCredential(string provider, string account)
        {
            Provider = provider;
            Account = account;
        }

        public string Provider { get; }

        internal string Account { get; }
    }

    public static class FacebookAuthProvider
    {
        public static AuthCredential GetCredential(string accessToken) => new AuthCredential("facebook.com", accessToken);
    }

    public static class GoogleAuthProvider
    {
        public static AuthCredential GetCredential(string idToken, string accessToken) => new AuthCredential("google.com", idToken ?? accessToken);
    }
}

namespace Firebase.Analytics
{
    /// <summary>
    /// Writes what it is told to AndroidHost.Host.AnalyticsLog.
    /// </summary>
    public class FirebaseAnalytics
    {
        private static readonly FirebaseAnalytics Instance = new FirebaseAnalytics();

        public static FirebaseAnalytics GetInstance(Context context) => Instance;

        public void SetUserId(string id) => Host.AnalyticsLog.Add($"user id {id}");

        public void SetUserProperty(string name, string value) => Host.AnalyticsLog.Add($"user property {name}={value}");

        public void LogEvent(string name, Bundle parameters) => Host.AnalyticsLog.Add($"event {name} {parameters}".TrimEnd());
    }
}

namespace Android.Gms.Tasks
{
    /// <summary>
    /// Work that Play services finish later.
    /// </summary>
    public class Task : Java.Lang.Object
    {
        internal Task(System.Threading.Tasks.Task<Java.Lang.Object> work)
        {
            Work = work;
        }

        internal System.Threading.Tasks.Task<Java.Lang.Object> Work { get; }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        /// <summary>
        /// Completes with the task's result once it is complete.
        /// </summary>
        public static async System.Threading.Tasks.Task<TResult> AsAsync<TResult>(this Android.Gms.Tasks.Task task) where TResult : Java.Lang.Object =>
            (TResult)await task.Work;
    }
}
