/*
 * Reads a web's property bag over REST. Any path is first resolved to its owning web, then
 * /_api/web/AllProperties is fetched as nometadata JSON and the root object is wrapped as a
 * read-only dictionary. A blank response body yields a shared empty bag.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Extensions.Json;
using Cytefen.SharePoint.Abstractions.Model.Properties;
using Cytefen.SharePoint.Abstractions.Services.ContextInformation;
using Cytefen.SharePoint.Abstractions.Services.Properties;
using CommunityToolkit.Diagnostics;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Cytefen.SharePoint.Abstractions.Services.WebInformation;
using Cytefen.UrlUtilities;

namespace Cytefen.Restful.Shenanigans.Information.Web
{
    public class WebPropertiesReader : IWebPropertiesReader
    {
        [NotNull]
        readonly CytefenHttpClientProvider _cytefenHttpClientProvider;
        [NotNull]
        readonly IContextWebProvider _contextWebProvider;

        public WebPropertiesReader([NotNull] CytefenHttpClientProvider cytefenHttpClientProvider, [NotNull] IContextWebProvider contextWebProvider)
        {
            Guard.IsNotNull(cytefenHttpClientProvider, nameof(cytefenHttpClientProvider));
            Guard.IsNotNull(contextWebProvider, nameof(contextWebProvider));

            _cytefenHttpClientProvider = cytefenHttpClientProvider;
            _contextWebProvider = contextWebProvider;
        }
        /// <summary>
        /// Accepts any path inside a web, since the context provider maps it to the web's full URL.
        /// A null or whitespace path fails the guard before any request is sent.
        /// </summary>
        public async Task<IPropertyBag> GetPropertiesAsync(string propertiesOwnerPath)
        {
            Guard.IsNotNullOrWhiteSpace(propertiesOwnerPath, nameof(propertiesOwnerPath));

            var context = await _contextWebProvider.GetContextWebInformationAsync(propertiesOwnerPath)
                .ConfigureAwait(false);
            var webUrl = context.WebFullUrl;
            // The client is keyed by the host alone, while the request itself targets the web's
            // URL.
            var hostUrl = webUrl.GetFullHost();
            var requestUrl = webUrl + "/_api/web/AllProperties";

            var client = await _cytefenHttpClientProvider.GetCytefenHttpClientAsync(hostUrl)
                .ConfigureAwait(false);
            using var request = new HttpRequestMessage(HttpMethod.Get, requestUrl);
            request.Headers.Accept.ParseAdd("application/json;odata=nometadata");
            using var response = await client.SendAsync(request).ConfigureAwait(false);
            await response.ThrowExceptionOnFailAsync();
            var contentAsJson = await response.Content.ReadAsStringAsync();
            // JsonDocument.Parse throws on empty input, so a blank body is turned into the shared
            // Empty bag instead.
            if (string.IsNullOrWhiteSpace(contentAsJson))
            {
                return WebPropertiesBag.Empty;
            }

            var jsonDocOfProperties = JsonDocument.Parse(contentAsJson);
            
            // ToDictionary converts the root JSON object into the property map the bag exposes.
            return new WebPropertiesBag(jsonDocOfProperties.RootElement.ToDictionary());
        }

        /// <summary>
        /// Holds the given dictionary as-is; nothing here copies or validates entries beyond the
        /// null guard.
        /// </summary>
        private class WebPropertiesBag : IPropertyBag
        {
            /// <summary>
            /// One shared instance backed by an immutable empty dictionary, returned for every
            /// blank response.
            /// </summary>
            [NotNull]
            public static WebPropertiesBag Empty { get; } = new WebPropertiesBag(System.Collections.Immutable.ImmutableDictionary<string, object>.Empty);

            public WebPropertiesBag([NotNull] IReadOnlyDictionary<string, object> properties)
            {
                Guard.IsNotNull(properties, nameof(properties));

                this.Properties = properties;
            }

            public IReadOnlyDictionary<string, object> Properties { get; }
        }
    }
}
