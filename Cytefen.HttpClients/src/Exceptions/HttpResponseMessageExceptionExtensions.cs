using System.Net.Http;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Cytefen.HttpClients.Exceptions
{
    public static class HttpResponseMessageExceptionExtensions
    {
        /// <summary>
        /// Builds the exception for a failed response: status code, request URI and the body, which
        /// is read here and also put in the message (callers look for server error names in it).
        /// </summary>
        [NotNull, ItemNotNull]
        public static async Task<HttpRequestExceptionWithCode> CreateHttpRequestExceptionWithCodeAsync([NotNull] this HttpResponseMessage response)
        {
            var statusCode = (int) response.StatusCode;
            var body = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var requestUri = response.RequestMessage?.RequestUri;

            return new HttpRequestExceptionWithCode(
                statusCode,
                $"Response status code does not indicate success: {statusCode} ({response.ReasonPhrase}) for {requestUri}: {body}",
                innerException: null,
                originalRequestUri: requestUri,
                responseBody: body);
        }
    }
}
