using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.HttpClients.Exceptions;
using JetBrains.Annotations;

namespace Cytefen.HttpClients
{
    /// <summary>
    /// Reading XML answers (SharePoint REST answers in Atom/XML) and failing on error statuses.
    /// </summary>
    [PublicAPI]
    public static class CytefenHttpExtensions
    {
        /// <summary>
        /// GETs the URL through the throttling client and parses the body as XML; a non-success
        /// status throws HttpRequestExceptionWithCode.
        /// </summary>
        [NotNull, ItemNotNull]
        public static Task<XElement> GetXElementAsync([NotNull] this CytefenHttpClient client, [NotNull] string requestUrl)
        {
            return client.GetXElementAsync(requestUrl.CreateUri());
        }

        [NotNull, ItemNotNull]
        public static async Task<XElement> GetXElementAsync([NotNull] this CytefenHttpClient client, [NotNull] Uri requestUri)
        {
            if (client == null) { throw new ArgumentNullException(nameof(client)); }

            using var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/atom+xml"));
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
            using var response = await client.SendAsync(request).ConfigureAwait(false);
            return await response.Content.ReadAsXElementAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Parses the content as one XML element.
        /// </summary>
        [NotNull, ItemNotNull]
        public static async Task<XElement> ReadAsXElementAsync([NotNull] this HttpContent content)
        {
            if (content == null) { throw new ArgumentNullException(nameof(content)); }

            using var stream = await content.ReadAsStreamAsync().ConfigureAwait(false);
            return XElement.Load(stream);
        }

        /// <summary>
        /// Throws HttpRequestExceptionWithCode, with the body, when the status is not a success.
        /// </summary>
        [NotNull]
        public static async Task ThrowExceptionOnFailAsync([NotNull] this HttpResponseMessage response)
        {
            if (response == null) { throw new ArgumentNullException(nameof(response)); }

            if (!response.IsSuccessStatusCode)
            {
                throw await response.CreateHttpRequestExceptionWithCodeAsync().ConfigureAwait(false);
            }
        }

        [NotNull]
        public static Task ThrowExceptionOnFail([NotNull] this HttpResponseMessage response) => response.ThrowExceptionOnFailAsync();
    }
}
