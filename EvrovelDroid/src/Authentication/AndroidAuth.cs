/*
 * Signs users in, changes their accounts and hands out ID tokens on Android through Firebase
 * Authentication. Facebook and Google go through Xamarin.Auth OAuth2 browser flows, and the access
 * tokens they return are exchanged for Firebase credentials. Every public operation except
 * LoginWithApple and IsEmailVerified runs inside a FirebaseWrapper overload, which turns
 * exceptions into an IdentifyResult that carries a FailureMessage. The cached token and its expiry
 * are shared state: each sign-in or account change clears them, so the next GetCurrentUserIDToken
 * call fetches a fresh token. Successful sign-ins raise UserLoginChanged with the resulting
 * Firebase user, and Logout raises it with null.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Extensions;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Firebase;
using Firebase.Auth;
using Evrovel.Droid.Authentication;
using Evrovel.Droid.AndroidImpl;
using Evrovel.Framework;
using Java.Lang;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;
using Exception = System.Exception;

namespace Evrovel.Droid.Authentication
{
    public class AndroidAuth : IIdentityService
    {
        public event EventHandler<LoginChangedEventArgs> UserLoginChanged;

        /// <summary>
        /// Cached ID token, only reused while _tokenExpiration says it is still fresh.
        /// </summary>
        private string _token;

        private readonly TimeSpan _oneMinute = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Starts at MinValue so the first GetCurrentUserIDToken call always fetches. Other methods
        /// reset it to MinValue to invalidate the cache.
        /// </summary>
        private DateTime _tokenExpiration = DateTime.MinValue;

        /// <summary>
        /// Returns the cached token until it nears expiry, and otherwise asks the current Firebase
        /// user for one. An empty string means there is no signed-in user, the result was null or
        /// invalid, or a Firebase or illegal-state error occurred. In each of those cases the cache
        /// is left untouched.
        /// </summary>
        public async Task<string> GetCurrentUserIDToken()
        {
            if (_tokenExpiration < DateTime.Now + _oneMinute)
            {
                // The expiry is counted from a minute before the request, and the check above adds
                // another minute, so a token is dropped about two minutes before its lifetime
                // ends. Example: a token fetched at T with ExpirationTimestamp - IssuedAtTimestamp
                // = 3600 is stored as expiring at T+3540 and is refetched once the clock passes
                // T+3480.
                var expiration = DateTime.Now - _oneMinute;
                var user = FirebaseAuth.Instance?.CurrentUser;
                if (user == null)
                {
                    return string.Empty;
                }
                GetTokenResult authResult = null;
                try
                {
                    // false lets Firebase return its own cached token instead of forcing a network
                    // refresh.
                    var task = user.GetIdToken(false);
                    authResult = await task.AsAsync<GetTokenResult>();

                    if (authResult == null)
                    {
                        Logger.LogWarning("ID token was empty or call timed out", nameof(GetCurrentUserIDToken));
                        return string.Empty;
                    }

                    // A non-positive expiration or auth timestamp is treated as an unusable token.
                    if (authResult.ExpirationTimestamp < 1
                        || authResult.AuthTimestamp < 1)
                    {
                        Logger.LogWarning("ID token was invalid", nameof(GetCurrentUserIDToken));
                        return string.Empty;
                    }
                }
                catch (FirebaseException e)
                {
                    Logger.LogException(e, string.Empty);
                    return string.Empty;
                }
                catch (IllegalStateException e)
                {
                    Logger.LogException(e, string.Empty);
                    return string.Empty;
                }

                // The cache is written only after every check above has passed.
                _tokenExpiration = expiration + TimeSpan.FromSeconds(authResult.ExpirationTimestamp - authResult.IssuedAtTimestamp);
                _token = authResult.Token;
            }

            return _token;
        }

        /// <summary>
        /// ProviderId of the signed-in user's first provider entry. It is null when Firebase is
        /// unavailable, no one is signed in or the list is empty. The Can* properties below depend
        /// on it.
        /// </summary>
        public string IdentityProvider
        {
            get
            {
                var auth = FirebaseAuth.Instance;
                if (auth == null) return null;
                var user = auth.CurrentUser;
                if (user == null) return null;
                var provider = user.ProviderData.FirstOrDefault();
                return provider?.ProviderId;
            }
        }

        public bool IsAppleAuthAvailable => false;  //Not Implemented
        public bool IsFacebookAuthAvailable => true;
        public bool IsGoogleAuthAvailable => true;

        /// <summary>
        /// Email, password and reset changes are offered only when the first provider is
        /// "password"; other accounts must make these changes at their provider.
        /// </summary>
        public bool CanUpdateEmail => IdentityProvider == "password";
        public bool CanUpdatePassword => CanUpdateEmail;
        public bool CanResetPassword => CanUpdateEmail;

        /// <summary>
        /// Clears the token cache and reloads the current user from the server when the device has
        /// internet access, so its profile data is current. It then reports whoever is still signed
        /// in. Reload errors are logged and ignored, so an offline start still succeeds with the
        /// locally known user.
        /// </summary>
        public Task<IdentifyResult> SilentLogin()
        {
            return FirebaseWrapper(async () =>
            {
                _tokenExpiration = DateTime.MinValue;
                _token = null;

                try
                {
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        if (FirebaseAuth.Instance?.CurrentUser != null)
                        {
                            await FirebaseAuth.Instance.CurrentUser.ReloadAsync();
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.LogException(e, "Exception in Silent Login");
                }

                var user = FirebaseAuth.Instance?.CurrentUser;
                // Raised even when no user is signed in, in which case it carries a null user.
                UserLoginChanged.Invoke(this, new LoginChangedEventArgs(user));
                return new IdentifyResult
                {
                    Success = user != null,
                    UniqueID = user?.Uid,
                    Email = user?.Email
                };
            });
        }

        /// <summary>
        /// A Firebase rejection of the credentials surfaces as an exception, which the wrapper
        /// turns into a FailureMessage.
        /// </summary>
        public Task<IdentifyResult> LoginWithEmailPassword(string email, string password)
        {
            return FirebaseWrapper(async () =>
            {
                _tokenExpiration = DateTime.MinValue;
                _token = null;

                var result = await FirebaseAuth.Instance.SignInWithEmailAndPasswordAsync(email, password);
                UserLoginChanged.Invoke(this, new LoginChangedEventArgs(result?.User));
                return new IdentifyResult
                {
                    Success = (result?.User) != null,
                    UniqueID = result?.User?.Uid,
                    Email = result?.User?.Email
                };
            });
        }

        /// <summary>
        /// Starts the Facebook OAuth2 browser flow and returns a task that completes only when the
        /// authenticator raises one of its events. The lambda returns the TaskCompletionSource's
        /// task, so the async FirebaseWrapper overload is the one that awaits it.
        /// </summary>
        public Task<IdentifyResult> LoginWithFacebook()
        {
            return FirebaseWrapper(() =>
            {
                _tokenExpiration = DateTime.MinValue;
                _token = null;

                var mainActivity = MainActivity.Instance;

                //Authenticate with Facebook
                var complete = new TaskCompletionSource<IdentifyResult>();

                var auth = new OAuth2Authenticator(
                    clientId: "YOUR_FACEBOOK_APP_ID",
                    scope: "",
                    authorizeUrl: new Uri("https://m.facebook.com/dialog/oauth/"),
                    redirectUrl: new Uri("https://www.facebook.com/connect/login_success.html"),
                    getUsernameAsync: null);

                var intent = auth.GetUI(mainActivity);

                // Whichever event fires first decides the result, because TrySetResult ignores
                // later calls. Closing the browser yields an empty, unsuccessful result with no
                // message.
                auth.BrowsingCompleted += (s, e) => complete.TrySetResult(new IdentifyResult());
                auth.Error += (s, e) => complete.TrySetResult(new IdentifyResult {FailureMessage = "Could not log in at this time."});
                // This handler runs after the outer wrapper has already returned the pending task,
                // so it needs its own FirebaseWrapper. That turns sign-in errors into a result
                // instead of leaving the task unfinished.
                auth.Completed += async (s, e) =>
                {
                    var result = await FirebaseWrapper(async () =>
                    {
                        if (e.IsAuthenticated)
                        {
                            //get existing authtoken, that is in the acct's properties
                            var accessToken = e.Account.Properties["access_token"];

                            var credential = FacebookAuthProvider.GetCredential(accessToken);
                            var authResult = await FirebaseAuth.Instance.SignInWithCredentialAsync(credential);
                            UserLoginChanged.Invoke(this, new LoginChangedEventArgs(authResult?.User));
                            
                            return new IdentifyResult
                            {
                                Success = authResult?.User != null,
                                UniqueID = authResult?.User?.Uid,
                                IsNewUser = authResult?.AdditionalUserInfo?.IsNewUser ?? false,
                                DisplayName = authResult?.User?.DisplayName,
                                PhotoUrl = authResult?.User?.PhotoUrl?.ToString(),
                                Email = authResult?.User?.Email,
                            };
                        }
                        // Not authenticated: an empty result, so Success stays false.
                        return new IdentifyResult { };
                    });

                    complete.TrySetResult(result);
                };

                // Launched only after all handlers are attached.
                mainActivity.StartActivity(intent);

                return complete.Task;
            });
        }

        /// <summary>
        /// Follows the same event-driven pattern as LoginWithFacebook. The difference is that the
        /// authenticator is held in the static GoogleAuth property while the flow runs, and the
        /// Firebase credential is built from both the ID token and the access token.
        /// </summary>
        public Task<IdentifyResult> LoginWithGoogle()
        {
            return FirebaseWrapper(() =>
            {
                _tokenExpiration = DateTime.MinValue;
                _token = null;

                //Needed for correct behavior from Google auth while waiting  
                var mainActivity = MainActivity.Instance;

                //Authenticate with Google
                var complete = new TaskCompletionSource<IdentifyResult>();

                GoogleAuth = new OAuth2Authenticator(
                    clientId: "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com",
                    clientSecret: string.Empty,
                    scope: "email",
                    authorizeUrl: new Uri("https://accounts.google.com/o/oauth2/v2/auth"),
                    redirectUrl: new Uri("co.evrovel.mobile:/oauth2redirect"),
                    accessTokenUrl: new Uri("https://www.googleapis.com/oauth2/v4/token"),
                    getUsernameAsync: null,
                    isUsingNativeUI: true);

                var intent = GoogleAuth.GetUI(mainActivity);

                // Every outcome nulls GoogleAuth, so it holds an authenticator only while a flow
                // is unfinished. Starting a new flow replaces any earlier one.
                GoogleAuth.BrowsingCompleted += (s, e) =>
                {
                    GoogleAuth = null;
                    complete.TrySetResult(new IdentifyResult());
                };
                GoogleAuth.Error += (s, e) =>
                {
                    GoogleAuth = null;
                    complete.TrySetResult(new IdentifyResult {FailureMessage = "Could not log in at this time."});
                };
                GoogleAuth.Completed += async (s, e) =>
                {
                    var result = await FirebaseWrapper(async () =>
                    {
                        GoogleAuth = null;
                        if (e.IsAuthenticated)
                        {
                            //get existing authtoken, that is in the acct's properties
                            var accessToken = e.Account.Properties["access_token"];

                            //obtain credentials to get ready for Firebase
                            var credential = GoogleAuthProvider.GetCredential(e.Account.Properties["id_token"],
                                accessToken);
                            
                            //Use credential to login to Firebase
                            var authResult = await FirebaseAuth.Instance.SignInWithCredentialAsync(credential);
                            UserLoginChanged.Invoke(this, new LoginChangedEventArgs(authResult?.User));
                            return new IdentifyResult
                            {
                                Success = authResult?.User != null,
                                UniqueID = authResult?.User?.Uid,
                                IsNewUser = authResult?.AdditionalUserInfo?.IsNewUser ?? false,
                                DisplayName = authResult?.User?.DisplayName,
                                PhotoUrl = authResult?.User?.PhotoUrl?.ToString(),
                                Email = authResult?.User?.Email,
                            };
                        }
                        return new IdentifyResult { };
                    });

                    complete.TrySetResult(result);
                };

                // Cleared before launching, so Xamarin.Auth has no closing message to show when
                // the custom tab closes.
                CustomTabsConfiguration.CustomTabsClosingMessage = null;
                mainActivity.StartActivity(intent);

                return complete.Task;
            });
        }
        /// <summary>
        /// Public and static, so the in-progress Google authenticator can be reached from outside
        /// this instance. Only LoginWithGoogle sets it, and its event handlers clear it.
        /// </summary>
        public static OAuth2Authenticator GoogleAuth { get; private set; }

        /// <summary>
        /// Clears the token cache and then always throws. The other login methods instead report
        /// failure through an IdentifyResult.
        /// </summary>
        public Task<IdentifyResult> LoginWithApple()
        {
            _tokenExpiration = DateTime.MinValue;
            _token = null;

            throw new NotImplementedException("Apple signin is not implemented on Android platform");
        }

        /// <summary>
        /// Creates a new email/password account, sends it a verification email and marks the result
        /// as a new user. Firebase errors, such as an email already in use, come back as a
        /// FailureMessage through the wrapper.
        /// </summary>
        public Task<IdentifyResult> CreateUserAccount(string email, string password)
        {
            return FirebaseWrapper(async () =>
            {
                _tokenExpiration = DateTime.MinValue;
                _token = null;

                var result = await FirebaseAuth.Instance.CreateUserWithEmailAndPasswordAsync(email, password);
                // CurrentUser is the account just created, because Firebase signs a newly created
                // user in.
                FirebaseAuth.Instance.CurrentUser.SendEmailVerification();
                UserLoginChanged.Invoke(this, new LoginChangedEventArgs(result?.User));
                return new IdentifyResult
                {
                    Success = (result?.User) != null,
                    IsNewUser = true,
                    UniqueID = result?.User?.Uid,
                    Email = result?.User?.Email
                };
            });
        }

        /// <summary>
        /// Works only for password accounts. The current password is checked by signing in again
        /// with the stored email before the address is changed, and a verification email is then
        /// sent for the new address.
        /// </summary>
        public Task<IdentifyResult> UpdateEmail(string newEmail, string password)
        {
            return FirebaseWrapper(async () =>
            {
                _tokenExpiration = DateTime.MinValue;
                _token = null;

                if (!CanUpdateEmail)
                {
                    // With no provider the user is asked to log in; otherwise the message names
                    // the provider id.
                    return new IdentifyResult {FailureMessage = string.IsNullOrWhiteSpace(IdentityProvider) ? "Please log in" : $"You must update your email through {IdentityProvider}"};
                }

                var currentEmail = FirebaseAuth.Instance.CurrentUser.Email;
                var result = await FirebaseAuth.Instance.SignInWithEmailAndPasswordAsync(currentEmail, password);
                if (result?.User == null)
                {
                    return new IdentifyResult {FailureMessage = "Cannot update your email at this time."};
                }

                await FirebaseAuth.Instance.CurrentUser.UpdateEmailAsync(newEmail);
                FirebaseAuth.Instance.CurrentUser.SendEmailVerification();
                return new IdentifyResult {Success = true};
            });
        }

        /// <summary>
        /// Uses the same re-sign-in check as UpdateEmail, with oldPassword, before setting
        /// newPassword.
        /// </summary>
        public Task<IdentifyResult> UpdatePassword(string oldPassword, string newPassword)
        {
            return FirebaseWrapper(async () =>
            {
                _tokenExpiration = DateTime.MinValue;
                _token = null;

                if (!CanUpdatePassword)
                {
                    return new IdentifyResult {FailureMessage = string.IsNullOrWhiteSpace(IdentityProvider) ? "Please log in" : $"You must update your password through {IdentityProvider}"};
                }

                var currentEmail = FirebaseAuth.Instance.CurrentUser.Email;
                var result = await FirebaseAuth.Instance.SignInWithEmailAndPasswordAsync(currentEmail, oldPassword);
                if (result?.User == null)
                {
                    return new IdentifyResult {FailureMessage = "Cannot update your email at this time."};
                }

                await FirebaseAuth.Instance.CurrentUser.UpdatePasswordAsync(newPassword);
                return new IdentifyResult {Success = true};
            });
        }

        /// <summary>
        /// CanResetPassword limits this to a signed-in password account. A null email falls back to
        /// the current user's address before the reset mail is sent.
        /// </summary>
        public Task<IdentifyResult> ResetPassword(string email)
        {
            return FirebaseWrapper(async () =>
            {
                _tokenExpiration = DateTime.MinValue;
                _token = null;

                if (!CanResetPassword)
                {
                    return new IdentifyResult {FailureMessage = string.IsNullOrWhiteSpace(IdentityProvider) ? "Please log in" : $"You must reset your password through {IdentityProvider}"};
                }

                if (email == null && FirebaseAuth.Instance.CurrentUser != null)
                {
                    email = FirebaseAuth.Instance.CurrentUser.Email;
                }

                if (email == null)
                {
                    return new IdentifyResult {FailureMessage = "Invalid Email"};
                }

                await FirebaseAuth.Instance.SendPasswordResetEmailAsync(email);
                return new IdentifyResult {Success = true};
            });
        }

        /// <summary>
        /// Uses the synchronous wrapper. It clears the cache, signs out of Firebase and raises
        /// UserLoginChanged with a null user, so listeners see a null UserID.
        /// </summary>
        public IdentifyResult Logout()
        {
            return FirebaseWrapper(() =>
            {
                _tokenExpiration = DateTime.MinValue;
                _token = null;

                FirebaseAuth.Instance.SignOut();
                UserLoginChanged.Invoke(this, new LoginChangedEventArgs(null));
                return new IdentifyResult {Success = true};
            });
        }

        /// <summary>
        /// Returns false with no user. It returns true when Firebase already reports the email as
        /// verified or the account is not a password account. Otherwise it reloads the user to pick
        /// up a verification done elsewhere, such as clicking the emailed link. A failed reload is
        /// logged and reported as verified.
        /// </summary>
        public async Task<bool> IsEmailVerified()
        {
            if (FirebaseAuth.Instance.CurrentUser == null)
            {
                return false;
            }

            if (FirebaseAuth.Instance.CurrentUser?.IsEmailVerified ?? false)
            {
                return true;
            }

            if (!CanUpdateEmail)
            {
                return true;
            }

            try
            {
                await FirebaseAuth.Instance.CurrentUser.ReloadAsync();
                return FirebaseAuth.Instance.CurrentUser?.IsEmailVerified ?? false;
            }
            catch (Exception e)
            {
                Logger.LogException(e, "Exception while Verifying email.");
                return true;
            }
        }

        /// <summary>
        /// Fails with a message when no one is signed in; otherwise it asks Firebase to send the
        /// verification email again.
        /// </summary>
        public IdentifyResult ResendVerificationEmail()
        {
            return FirebaseWrapper(() =>
            {
                if (FirebaseAuth.Instance.CurrentUser == null)
                {
                    return new IdentifyResult {FailureMessage = "Please login first."};
                }

                FirebaseAuth.Instance.CurrentUser?.SendEmailVerification();
                return new IdentifyResult {Success = true};
            });
        }
        
        /// <summary>
        /// Runs a synchronous action and maps exceptions to failed results. Firebase auth errors
        /// are logged without device info and other Firebase errors with it, and both pass their
        /// localized message through; anything else becomes "Unknown Error". FirebaseAuthException
        /// must stay ahead of FirebaseException because it derives from it.
        /// </summary>
        private IdentifyResult FirebaseWrapper(Func<IdentifyResult> action)
        {
            try
            {
                return action.Invoke();
            }
            catch (FirebaseAuthException e)
            {
                Logger.LogException(e, e.LocalizedMessage);
                return new IdentifyResult{ FailureMessage = e.LocalizedMessage };
            }
            catch (FirebaseException e)
            {
                Logger.LogException(e, e.LocalizedMessage, logDeviceInfo: true);
                return new IdentifyResult{ FailureMessage = e.LocalizedMessage };
            }
            catch (Exception e)
            {
                Logger.LogException(e, string.Empty, logDeviceInfo: true);
                return new IdentifyResult{ FailureMessage = "Unknown Error" };
            }
        }
        /// <summary>
        /// Async twin of the overload above. Awaiting inside the try is what lets exceptions thrown
        /// after the first await be caught here.
        /// </summary>
        private async Task<IdentifyResult> FirebaseWrapper(Func<Task<IdentifyResult>> action)
        {
            try
            {
                return await action.Invoke();
            }
            catch (FirebaseAuthException e)
            {
                Logger.LogException(e, e.LocalizedMessage);
                return new IdentifyResult{ FailureMessage = e.LocalizedMessage };
            }
            catch (FirebaseException e)
            {
                Logger.LogException(e, e.LocalizedMessage, logDeviceInfo: true);
                return new IdentifyResult{ FailureMessage = e.LocalizedMessage };
            }
            catch (Exception e)
            {
                Logger.LogException(e, string.Empty, logDeviceInfo: true);
                return new IdentifyResult{ FailureMessage = "Unknown Error" };
            }
        }
    }
}
