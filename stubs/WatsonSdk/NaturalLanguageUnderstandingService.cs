// Stand-in for IBM.Watson.NaturalLanguageUnderstanding.v1 (the IBM Watson Natural Language Understanding SDK,
// not served here): it posts a text and its features to the service's /v1/analyze and maps the JSON answer.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using IBM.Cloud.SDK.Core.Authentication.Iam;
using IBM.Cloud.SDK.Core.Http;
using IBM.Cloud.SDK.Core.Http.Exceptions;
using IBM.Watson.NaturalLanguageUnderstanding.v1.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace IBM.Watson.NaturalLanguageUnderstanding.v1
{
    /// <summary>
    /// One client of the service: a version date, an authenticator, a service URL and extra headers.
    /// </summary>
    public class NaturalLanguageUnderstandingService
    {
        /// <summary>
        /// The service names its JSON fields in snake_case and leaves out what is not set.
        /// </summary>
        internal static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() },
            NullValueHandling = NullValueHandling.Ignore,
        };

        private static readonly HttpClient Client = new HttpClient();

        private readonly string _version;
        private readonly IamAuthenticator _authenticator;
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        private string _serviceUrl;

        public NaturalLanguageUnderstandingService(string version, IamAuthenticator authenticator)
        {
            _version = version ?? throw new ArgumentNullException(nameof(version));
            _authenticator = authenticator ?? throw new ArgumentNullException(nameof(authenticator));
        }

        public void SetServiceUrl(string serviceUrl)
        {
            _serviceUrl = serviceUrl?.TrimEnd('/');
        }

        /// <summary>
        /// The header is sent with every later request of this client.
        /// </summary>
        public void WithHeader(string name, string value)
        {
            _headers[name] = value;
        }

        /// <summary>
        /// Any failure comes out as the InnerException of the AggregateException thrown; an answer
        /// that is not a success is a ServiceResponseException carrying it.
        /// </summary>
        public DetailedResponse<AnalysisResults> Analyze(Features features, string text = null, bool? returnAnalyzedText = null)
        {
            return AnalyzeAsync(features, text, returnAnalyzedText).Result;
        }

        private async Task<DetailedResponse<AnalysisResults>> AnalyzeAsync(Features features, string text, bool? returnAnalyzedText)
        {
            var token = await _authenticator.GetTokenAsync(Client).ConfigureAwait(false);

            var body = JsonConvert.SerializeObject(new AnalyzeRequest
            {
                Text = text,
                Features = features,
                ReturnAnalyzedText = returnAnalyzedText,
            }, JsonSettings);
            var request = new HttpRequestMessage(HttpMethod.Post, $"{_serviceUrl}/v1/analyze?version={Uri.EscapeDataString(_version)}")
            {
                Content = new StringContent(body, Encoding.UTF8, "application/json"),
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            foreach (var header in _headers)
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            var response = await Client.SendAsync(request).ConfigureAwait(false);
            var answer = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                throw new ServiceResponseException($"The service answered {(int)response.StatusCode}: {answer}", response);
            }

            return new DetailedResponse<AnalysisResults>
            {
                Response = answer,
                StatusCode = (long)response.StatusCode,
                Result = JsonConvert.DeserializeObject<AnalysisResults>(answer, JsonSettings),
            };
        }

        private class AnalyzeRequest
        {
            public string Text { get; set; }
            public Features Features { get; set; }
            public bool? ReturnAnalyzedText { get; set; }
        }
    }
}

namespace IBM.Cloud.SDK.Core.Http
{
    /// <summary>
    /// A service answer: its status, its body and the body mapped onto the model.
    /// </summary>
    public class DetailedResponse<T>
    {
        public long StatusCode { get; set; }
        public string Response { get; set; }
        public T Result { get; set; }
    }
}
