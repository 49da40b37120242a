using System;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Auth;

namespace Evrovel.Droid.Authentication
{
    /// <summary>
    /// This activity opens for the redirect URI with scheme co.evrovel.mobile and path
    /// /oauth2redirect.
    /// </summary>
    [Activity(Label = "GoogleAuthInterceptor")]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
        DataSchemes = new[] { "co.evrovel.mobile" },
        DataPaths = new[] { "/oauth2redirect" }
    )]
    public class GoogleAuthInterceptor : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The redirect is converted to System.Uri, the type OnPageLoading takes.
            var uri_android = new Uri(Intent.Data.ToString());

            // Load the validated results in the AuthenticatorActivity to pass it along to 
            // the WebRedirectAuthenticator you have declared in your share class under 
            // OnPageLoading override. Messy? Yes, but it works. :-p
            AndroidAuth.GoogleAuth?.OnPageLoading(uri_android);

            Intent resultIntent = new Intent(this, typeof(MainActivity));
            // ClearTop returns to an existing MainActivity instead of stacking a new one, and
            // Finish then drops this activity.
            resultIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            StartActivity(resultIntent);

            Finish();
        }
    }
}
