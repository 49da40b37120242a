// Stand-in for IBM.Cloud.SDK.Core's ServiceResponseException (IBM Cloud SDK core, not served here).
using System;
using System.Net.Http;

namespace IBM.Cloud.SDK.Core.Http.Exceptions
{
    /// <summary>
    /// Thrown for an answer whose status is not a success; ResponseMessage is that answer.
    /// </summary>
    public class ServiceResponseException : Exception
    {
        public HttpResponseMessage ResponseMessage { get; }

        public ServiceResponseException(string message, HttpResponseMessage responseMessage)
            : base(message)
        {
            ResponseMessage = responseMessage;
        }
    }
}
