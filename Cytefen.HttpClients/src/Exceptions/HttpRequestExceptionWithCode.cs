using System;
using System.Net.Http;
using JetBrains.Annotations;

namespace Cytefen.HttpClients.Exceptions
{
    /// <summary>
    /// A request answered with a non-success status: carries the status code and the response body.
    /// </summary>
    [PublicAPI]
    public class HttpRequestExceptionWithCode : HttpRequestException
    {
        public HttpRequestExceptionWithCode(
            int statusCode,
            string message,
            Exception innerException = null,
            Uri originalRequestUri = null,
            string responseBody = null)
            : base(message, innerException)
        {
            StatusCode = statusCode;
            OriginalRequestUri = originalRequestUri;
            ResponseBody = responseBody;
        }

        public int StatusCode { get; }

        [CanBeNull]
        public Uri OriginalRequestUri { get; }

        [CanBeNull]
        public string ResponseBody { get; }
    }
}
