// Stand-in for IBM.Cloud.SDK.Core's IamAuthenticator (IBM Cloud SDK core, not served here): it exchanges an
// API key for a bearer token at an IAM token endpoint.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using IBM.Cloud.SDK.Core.Http.Exceptions;
using Newtonsoft.Json.Linq;

namespace IBM.Cloud.SDK.Core.Authentication.Iam
{
    /// <summary>
    /// Gets a bearer token for an API key from the IAM token endpoint, and keeps it until it expires.
    /// </summary>
    public class IamAuthenticator
    {
        public const string DefaultUrl = "https://iam.cloud.ibm.com/identity/token";

        private readonly string _apikey;
        private readonly string _url;
        private string _token;
        private DateTime _tokenExpiration = DateTime.MinValue;

        public IamAuthenticator(string apikey, string url = null)
        {
            _apikey = apikey ?? throw new ArgumentNullException(nameof(apikey));
            _url = string.IsNullOrWhiteSpace(url) ? DefaultUrl : url;
        }

        /// <summary>
        /// Posts the API key with the apikey grant type as a form; a status that is not a success
        /// throws ServiceResponseException.
        /// </summary>
        internal async Task<string> GetTokenAsync(HttpClient client)
        {
            if (_token != null && DateTime.UtcNow < _tokenExpiration)
            {
                return _token;
            }

            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "grant_type", "urn:ibm:params:oauth:grant-type:apikey" },
                { "apikey", _apikey },
            });
            var response = await client.PostAsync(_url, form).ConfigureAwait(false);
            var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                throw new ServiceResponseException($"The IAM token request failed: {body}", response);
            }

            var answer = JObject.Parse(body);
            _token = (string)answer["access_token"];
            _tokenExpiration = DateTime.UtcNow.AddSeconds(((double?)answer["expires_in"] ?? 0) * 0.8);
            return _token;
        }
    }
}
