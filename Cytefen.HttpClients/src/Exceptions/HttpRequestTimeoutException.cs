/*
 * An exception for a request that timed out, keeping the request's URI. The request may be null,
 * which leaves RequestUri null.
 */
using System;
using System.Net.Http;
using JetBrains.Annotations;

namespace Cytefen.HttpClients.Exceptions
{
    /// <summary>
    /// A request got no response headers within its timeout.
    /// </summary>
    [PublicAPI]
    public class HttpRequestTimeoutException : TimeoutException
    {
        /// <summary>
        /// With no message, the text is "Request timed out: " followed by the method and URI.
        /// </summary>
        public HttpRequestTimeoutException(HttpRequestMessage request, string message = null, Exception innerException = null)
            : base(message ?? $"Request timed out: {request?.Method} {request?.RequestUri}", innerException)
        {
            RequestUri = request?.RequestUri;
        }

        [CanBeNull]
        public Uri RequestUri { get; }
    }
}
