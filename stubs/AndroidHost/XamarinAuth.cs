// Stand-in for Xamarin.Auth (not served here): an OAuth 2 authenticator whose page opens in the host's browser
// (AndroidHost.Host) and which reads the tokens from the redirect. The sign-in services are not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Auth
{
    public class Account
    {
        public Account(IDictionary<string, string> properties)
        {
            Properties = new Dictionary<string, string>(properties);
        }

        public Dictionary<string, string> Properties { get; }
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account)
        {
            Account = account;
        }

        public bool IsAuthenticated => Account != null;
        public Account Account { get; }
    }

    public class AuthenticatorErrorEventArgs : EventArgs
    {
        public AuthenticatorErrorEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public static class CustomTabsConfiguration
    {
        public static string CustomTabsClosingMessage { get; set; }
    }

    /// <summary>
    /// Opens the provider's authorize page and reads access_token and id_token from the redirect.
    /// </summary>
    public class OAuth2Authenticator
    {
        private readonly string _clientId;
        private readonly string _scope;
        private readonly Uri _authorizeUrl;
        private readonly Uri _redirectUrl;

        public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl,
            Func<IDictionary<string, string>, Task<string>> getUsernameAsync = null, bool isUsingNativeUI = false)
        {
            (_clientId, _scope, _authorizeUrl, _redirectUrl, IsUsingNativeUI) = (clientId, scope, authorizeUrl, redirectUrl, isUsingNativeUI);
        }

        public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl, Uri accessTokenUrl,
            Func<IDictionary<string, string>, Task<string>> getUsernameAsync = null, bool isUsingNativeUI = false)
            : this(clientId, scope, authorizeUrl, redirectUrl, getUsernameAsync, isUsingNativeUI)
        {
        }

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;
        public event EventHandler<AuthenticatorErrorEventArgs> Error;
        public event EventHandler BrowsingCompleted;

        /// <summary>
        /// True for a custom tab, whose redirect comes back to the app as an Intent; false for an
        /// embedded page.
        /// </summary>
        public bool IsUsingNativeUI { get; }

        /// <summary>
        /// The Intent that opens the authorize page in the browser.
        /// </summary>
        public Intent GetUI(Context context)
        {
            var query = $"client_id={Uri.EscapeDataString(_clientId)}&redirect_uri={Uri.EscapeDataString(_redirectUrl.OriginalString)}&response_type=token&scope={Uri.EscapeDataString(_scope)}";
            return new Intent(Intent.ActionView, Android.Net.Uri.Parse($"{_authorizeUrl}?{query}")) { Authenticator = this };
        }

        /// <summary>
        /// On the redirect: Completed with the tokens, or Error when it carries an error.
        /// </summary>
        public void OnPageLoading(Uri url)
        {
            if (!url.OriginalString.StartsWith(_redirectUrl.OriginalString))
            {
                return;
            }
            var fields = (url.Query.TrimStart('?') + "&" + url.Fragment.TrimStart('#'))
                .Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(f => f.Split('=', 2))
                .ToDictionary(f => Uri.UnescapeDataString(f[0]), f => f.Length > 1 ? Uri.UnescapeDataString(f[1]) : string.Empty);
            if (fields.TryGetValue("error", out var error))
            {
                Error?.Invoke(this, new AuthenticatorErrorEventArgs(fields.TryGetValue("error_description", out var description) ? description : error));
            }
            else if (fields.ContainsKey("access_token"))
            {
                Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(new Account(fields)));
            }
        }

        internal void OnBrowsingCompleted() => BrowsingCompleted?.Invoke(this, EventArgs.Empty);
    }
}
