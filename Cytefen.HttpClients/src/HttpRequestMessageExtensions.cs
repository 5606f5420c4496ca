using System;
using System.Net.Http;
using System.Threading.Tasks;
using Cytefen.HttpClients.NET.MessageHandlers.Progress;
using JetBrains.Annotations;

namespace Cytefen.HttpClients
{
    [PublicAPI]
    public static class HttpRequestMessageExtensions
    {
        private const string TimeoutPropertyKey = "Cytefen.HttpClients.Timeout";

        /// <summary>
        /// An absolute or a relative URI, as the string is.
        /// </summary>
        [NotNull]
        public static Uri CreateUri([NotNull] this string url)
        {
            if (url == null) { throw new ArgumentNullException(nameof(url)); }

            return new Uri(url, UriKind.RelativeOrAbsolute);
        }

        /// <summary>
        /// Stores a timeout for this request; CytefenHttpClient uses it instead of its default.
        /// </summary>
        public static void SetTimeout([NotNull] this HttpRequestMessage request, TimeSpan? timeout)
        {
            if (request == null) { throw new ArgumentNullException(nameof(request)); }

            request.Properties[TimeoutPropertyKey] = timeout;
        }

        public static TimeSpan? GetTimeout([NotNull] this HttpRequestMessage request)
        {
            if (request == null) { throw new ArgumentNullException(nameof(request)); }

            return request.Properties.TryGetValue(TimeoutPropertyKey, out var value) ? value as TimeSpan? : null;
        }

        /// <summary>
        /// A fresh copy to send again: method, URI, version, headers, properties and the content
        /// (buffered, so the original can be cloned again). A content with upload progress
        /// callbacks reports its progress while the copy is sent.
        /// </summary>
        [NotNull, ItemNotNull]
        public static async Task<HttpRequestMessage> CloneAsync([NotNull] this HttpRequestMessage request)
        {
            if (request == null) { throw new ArgumentNullException(nameof(request)); }

            var clone = new HttpRequestMessage(request.Method, request.RequestUri)
            {
                Version = request.Version
            };

            foreach (var header in request.Headers)
            {
                clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            foreach (var property in request.Properties)
            {
                clone.Properties[property.Key] = property.Value;
            }

            if (request.Content != null)
            {
                var bytes = await request.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                var uploadProgressCallback = request.GetUploadProgressCallback();
                HttpContent content = uploadProgressCallback == null
                    ? new ByteArrayContent(bytes)
                    : new ProgressReportingContent(bytes, uploadProgressCallback);
                foreach (var header in request.Content.Headers)
                {
                    content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                clone.Content = content;
            }

            return clone;
        }
    }
}
