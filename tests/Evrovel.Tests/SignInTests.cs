/*
 * Exercises the sign-in and analytics services through the app's Android host. Each test launches
 * the app through Host, gets the service from the Xamarin.Forms DependencyService and drives it.
 * It then checks what the host recorded: sent mail, the analytics log, the browser page and the
 * activity stack. NewEmail gives each test its own addresses, so accounts never collide across
 * tests, and host token timing changed by one test is restored before it ends.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost;
using Evrovel.Droid;
using Evrovel.Droid.Authentication;
using Evrovel.Framework;
using Xamarin.Forms;
using Xunit;

namespace Evrovel.Tests
{
    public class SignInTests
    {
        /// <summary>
        /// The same text is expected for a wrong login password and for a wrong current password in
        /// UpdateEmail and UpdatePassword, so all three paths must report it identically.
        /// </summary>
        private const string WrongPassword = "The password is invalid or the user does not have a password.";

        /// <summary>
        /// Every test starts here, so each one gets the service only after a fresh LaunchApp.
        /// </summary>
        private static IIdentityService LaunchIdentityService()
        {
            Host.LaunchApp();
            return DependencyService.Get<IIdentityService>();
        }

        /// <summary>
        /// The N format writes the GUID as 32 hex digits without hyphens, giving an address no
        /// earlier test has registered.
        /// </summary>
        private static string NewEmail() => $"writer-{Guid.NewGuid():N}@example.com";

        [Fact]
        public async Task CreatingAnAccountSignsInAndSendsAVerification()
        {
            var identity = LaunchIdentityService();
            var email = NewEmail();

            // Creating the account also signs the user in, which the verification and token calls
            // below rely on.
            var created = await identity.CreateUserAccount(email, "secret-1");

            Assert.True(created.Success);
            Assert.True(created.IsNewUser);
            Assert.Equal(email, created.Email);
            Assert.Contains(("verification", email), Host.SentMail);
            // The email user property must be the newest analytics entry, so it has to be logged
            // after the user id entry checked next.
            Assert.Equal($"user property Email={email}", Host.AnalyticsLog.Last());
            Assert.Contains($"user id {created.UniqueID}", Host.AnalyticsLog);
            // A second account for the same address fails whatever password is given.
            Assert.False((await identity.CreateUserAccount(email, "other-1")).Success);

            // Verification turns true only once the host follows the link mailed to that address,
            // and resending still succeeds afterwards.
            Assert.False(await identity.IsEmailVerified());
            Host.FollowVerificationLink(email);
            Assert.True(await identity.IsEmailVerified());
            Assert.True(identity.ResendVerificationEmail().Success);

            // Signed in days ago, on a slow network, with tokens that expire as they are issued:
            // each token is waited for, and none is kept past its own lifetime.
            Host.BackdateSignIn(TimeSpan.FromDays(2));
            Host.IdTokenRefreshTime = TimeSpan.FromMilliseconds(400);
            Host.IdTokenLifetime = TimeSpan.Zero;
            try
            {
                var expiring = await identity.GetCurrentUserIDToken();
                Assert.NotEmpty(expiring);
                // With a zero lifetime every token is already expired when issued, so a second
                // request must produce a different token.
                Assert.NotEqual(expiring, await identity.GetCurrentUserIDToken());
            }
            finally
            {
                // Restored in finally so that a failed assertion cannot leave later tests with
                // slow, instantly expiring tokens.
                Host.IdTokenRefreshTime = TimeSpan.Zero;
                Host.IdTokenLifetime = TimeSpan.FromHours(1);
            }

            var token = await identity.GetCurrentUserIDToken();
            Assert.NotEmpty(token);
            // With a one-hour lifetime the unexpired token is reused, so both calls return the
            // same string.
            Assert.Equal(token, await identity.GetCurrentUserIDToken());
        }

        [Fact]
        public async Task LoggingOutAndInAgain()
        {
            var identity = LaunchIdentityService();
            var email = NewEmail();
            var uid = (await identity.CreateUserAccount(email, "secret-1")).UniqueID;

            Assert.True(identity.Logout().Success);
            // Logout records the user id entry with an empty id.
            Assert.Equal("user id ", Host.AnalyticsLog.Last());
            Assert.Equal("Please login first.", identity.ResendVerificationEmail().FailureMessage);
            // When signed out, the token comes back empty rather than failing, and silent login
            // reports failure.
            Assert.Empty(await identity.GetCurrentUserIDToken());
            Assert.False((await identity.SilentLogin()).Success);

            var wrong = await identity.LoginWithEmailPassword(email, "guess");
            Assert.False(wrong.Success);
            Assert.Equal(WrongPassword, wrong.FailureMessage);
            var unknown = await identity.LoginWithEmailPassword(NewEmail(), "guess");
            // An unregistered address gets a different message from a wrong password.
            Assert.StartsWith("There is no user record", unknown.FailureMessage);

            var login = await identity.LoginWithEmailPassword(email, "secret-1");
            Assert.True(login.Success);
            // Logging in again yields the unique ID assigned at creation, and silent login then
            // finds the signed-in user.
            Assert.Equal(uid, login.UniqueID);
            var silent = await identity.SilentLogin();
            Assert.True(silent.Success);
            Assert.Equal(email, silent.Email);
        }

        [Fact]
        public async Task UpdatingTheAccountNeedsTheRightPassword()
        {
            var identity = LaunchIdentityService();
            var email = NewEmail();
            var newEmail = NewEmail();
            await identity.CreateUserAccount(email, "secret-1");
            // Email and password accounts report the provider "password" and allow all three
            // updates.
            Assert.Equal("password", identity.IdentityProvider);
            Assert.True(identity.CanUpdateEmail && identity.CanUpdatePassword && identity.CanResetPassword);

            Assert.Equal(WrongPassword, (await identity.UpdateEmail(newEmail, "guess")).FailureMessage);
            Assert.True((await identity.UpdateEmail(newEmail, "secret-1")).Success);
            Assert.Contains(("verification", newEmail), Host.SentMail);
            Assert.Equal(WrongPassword, (await identity.UpdatePassword("guess", "secret-2")).FailureMessage);
            Assert.True((await identity.UpdatePassword("secret-1", "secret-2")).Success);
            // Passing null still sends the reset mail to the updated address, the signed-in user's
            // current email.
            Assert.True((await identity.ResetPassword(null)).Success);
            Assert.Contains(("password reset", newEmail), Host.SentMail);

            identity.Logout();
            // Only the new address with the new password is used here, proving both updates took
            // effect.
            Assert.True((await identity.LoginWithEmailPassword(newEmail, "secret-2")).Success);
        }

        [Fact]
        public async Task LoggingInWithFacebookAndGoogleThroughTheBrowser()
        {
            var identity = LaunchIdentityService();
            // Captured before any browser flow so it can be checked to be the top activity again
            // at the end.
            var main = MainActivity.Instance;

            // The login task is not awaited until the host has simulated the browser redirect.
            var facebook = identity.LoginWithFacebook();
            Assert.StartsWith("https://m.facebook.com/dialog/oauth/?client_id=", Host.BrowserPage);
            // The access token arrives in the URL fragment after the '#'.
            Host.BrowserNavigatedTo("https://www.facebook.com/connect/login_success.html#access_token=fb-" + Guid.NewGuid());
            var facebookUser = await facebook.Within();
            Assert.True(facebookUser.Success);
            Assert.True(facebookUser.IsNewUser);
            Assert.Equal("facebook.com", identity.IdentityProvider);
            // Facebook accounts cannot change or reset a password but count as verified.
            Assert.False(identity.CanUpdatePassword || identity.CanResetPassword);
            Assert.True(await identity.IsEmailVerified());

            var googleToken = "google-" + Guid.NewGuid();
            // The same id token is sent twice: the first login creates the user, the second finds
            // the existing one.
            for (var time = 0; time < 2; time++)
            {
                var google = identity.LoginWithGoogle();
                Assert.StartsWith("https://accounts.google.com/o/oauth2/v2/auth?client_id=", Host.BrowserPage);
                Host.BrowserNavigatedTo($"co.evrovel.mobile:/oauth2redirect#access_token=at&id_token={googleToken}");
                var googleUser = await google.Within();
                Assert.True(googleUser.Success);
                Assert.Equal(time == 0, googleUser.IsNewUser);
            }
            // After the Google flow the interceptor activity is gone, the main activity is back on
            // top and AndroidAuth.GoogleAuth is cleared.
            Assert.Same(main, Host.Activities.Last());
            Assert.DoesNotContain(Host.Activities, a => a is GoogleAuthInterceptor);
            Assert.Null(AndroidAuth.GoogleAuth);
            Assert.Equal("google.com", identity.IdentityProvider);
            // Email changes are refused for social accounts, with a message naming the provider.
            Assert.Equal("You must update your email through google.com", (await identity.UpdateEmail(NewEmail(), "any")).FailureMessage);

            var closed = identity.LoginWithGoogle();
            Host.CloseBrowser();
            // Closing the browser without a redirect ends the login as a failed result.
            Assert.False((await closed.Within()).Success);
            var refused = identity.LoginWithFacebook();
            Host.BrowserNavigatedTo("https://www.facebook.com/connect/login_success.html?error=access_denied");
            // An error in the query string rather than an access token in the fragment produces
            // the generic failure message.
            Assert.Equal("Could not log in at this time.", (await refused.Within()).FailureMessage);
        }

        [Fact]
        public void EventsAreTrackedWithTheirParameters()
        {
            Host.LaunchApp();
            var analytics = DependencyService.Get<IAnalyticsService>();

            analytics.TrackEvent("note_saved", "words", "12");
            // Parameters are given as a name followed by its value and are logged in braces; an
            // event without parameters has no braces.
            Assert.Equal("event note_saved {words=12}", Host.AnalyticsLog.Last());
            analytics.TrackEvent("app_opened");
            Assert.Equal("event app_opened", Host.AnalyticsLog.Last());
            analytics.SetUserProperty("Plan", "free");
            Assert.Equal("user property Plan=free", Host.AnalyticsLog.Last());
        }
    }
}
