// Stand-in for the IBM Watson Natural Language Understanding service and IBM Cloud's IAM token service: the
// HTTP side, on 127.0.0.1 only.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Evrovel.Stubs.WatsonService
{
    /// <summary>
    /// POST /identity/token issues a bearer token for the API key sent; POST /v1/analyze answers
    /// the requested features of a text for a token it issued.
    /// </summary>
    public sealed class AnalysisServer : IDisposable
    {
        /// <summary>
        /// Texts with fewer words are too short to analyse and get a 422.
        /// </summary>
        public const int MinimumWords = 3;

        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, string> _issuedTokens = new ConcurrentDictionary<string, string>();

        public string BaseUrl { get; }

        private AnalysisServer(int port)
        {
            BaseUrl = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(BaseUrl + "/");
        }

        public static AnalysisServer Start(int port)
        {
            var server = new AnalysisServer(port);
            server._listener.Start();
            Task.Run(server.Serve);
            return server;
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            int status;
            object body;
            try
            {
                string text;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    text = reader.ReadToEnd();
                }

                if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/identity/token")
                {
                    (status, body) = IssueToken(text);
                }
                else if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/v1/analyze")
                {
                    (status, body) = Analyze(request.Headers["Authorization"], request.QueryString["version"], text);
                }
                else
                {
                    (status, body) = (404, Error(404, "Not found"));
                }
            }
            catch (JsonException e)
            {
                (status, body) = (400, Error(400, "Invalid JSON: " + e.Message));
            }

            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body, Formatting.Indented));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private (int, object) IssueToken(string form)
        {
            var fields = HttpUtility.ParseQueryString(form);
            // Any non-blank API key is accepted and gets a token, whereas the IAM token service
            // issues tokens only for a key it knows.
            if (fields["grant_type"] != "urn:ibm:params:oauth:grant-type:apikey" || string.IsNullOrWhiteSpace(fields["apikey"]))
            {
                return (400, new { errorCode = "BXNIM0109E", errorMessage = "Provide an API key with the apikey grant type." });
            }

            // The token is two random GUIDs in Base64, not the signed JWT that IAM issues.
            var token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()) + Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            // Issued tokens stay valid for the server's lifetime and never expire here, despite
            // expires_in; an IAM token stops being accepted once it expires.
            _issuedTokens[token] = fields["apikey"];
            const int lifetime = 3600;
            return (200, new
            {
                access_token = token,
                token_type = "Bearer",
                expires_in = lifetime,
                expiration = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + lifetime,
            });
        }

        private (int, object) Analyze(string authorization, string version, string json)
        {
            const string bearer = "Bearer ";
            if (authorization == null || !authorization.StartsWith(bearer) || !_issuedTokens.ContainsKey(authorization.Substring(bearer.Length)))
            {
                return (401, Error(401, "Unauthorized"));
            }

            if (string.IsNullOrWhiteSpace(version))
            {
                return (400, Error(400, "Missing required query parameter version"));
            }

            var request = JObject.Parse(json);
            var text = (string)request["text"];
            var features = request["features"] as JObject;
            if (features == null || !features.HasValues)
            {
                return (400, Error(400, "No features specified"));
            }

            var analysis = new TextAnalysis(text ?? string.Empty);
            if (analysis.Words.Count < MinimumWords)
            {
                return (422, Error(422, "not enough text for language id"));
            }

            return (200, analysis.Answer(features, (bool?)request["return_analyzed_text"] ?? false));
        }

        private static object Error(int code, string message) => new { code, error = message };
    }
}
