/*
 * Lists, creates, deletes and updates webhook subscriptions on a SharePoint list through the REST
 * subscriptions endpoint. Each operation first resolves the list through ListOperationProvider,
 * which is cached, and the web URL through ContextInformationProvider. It then builds a URL that
 * passes the list id as the @l alias and sends the request with a client from the same
 * CytefenHttpClientProvider. Any non-success status becomes a plain Exception that names the list
 * URL and status code. Register and update send a JSON body built by CreateWebHookPayload.
 */
using CommunityToolkit.Diagnostics;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Tools;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Cytefen.Restful.Shenanigans.Information.List.Webhook
{
    public class WebhookOperationProvider
    {
        /// <summary>
        /// Holds one instance per CytefenHttpClientProvider object, each expiring 24 hours after it
        /// is added.
        /// </summary>
        [NotNull]
        private static readonly IAppCache PerAzureContextProviderWebhookInformationCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24);

        /// <summary>
        /// Set as the Content-Type of register and update bodies. The StringContent is built
        /// without a media type, so this header is assigned after construction.
        /// </summary>
        [NotNull]
        internal static readonly string RequestContentType = "application/json";

        [NotNull]
        private readonly CytefenHttpClientProvider _contextProvider;

        [NotNull]
        private readonly ContextInformationProvider _contextInformationProvider;

        [NotNull]
        private readonly ListOperationProvider _listProvider;

        /// <summary>
        /// After expiry, the next call creates a new instance. That instance still takes the list
        /// and context providers from their own per-provider caches.
        /// </summary>
        [NotNull]
        public static WebhookOperationProvider GetOrCreateWebhookInformationProvidersForAzureContextProvider([NotNull] CytefenHttpClientProvider contextProvider)
        {
            if(contextProvider == null) throw new ArgumentNullException(nameof(contextProvider));

            return PerAzureContextProviderWebhookInformationCache.GetOrAdd(contextProvider, ce =>
                                                                                            {
                                                                                                ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                                                                                                return new WebhookOperationProvider(contextProvider);
                                                                                            });
        }

        /// <summary>
        /// Reuses the cached list and context providers for this client provider instead of
        /// creating private ones.
        /// </summary>
        public WebhookOperationProvider([NotNull] CytefenHttpClientProvider cytefenHttpClientProvider)
        {
            _contextProvider = cytefenHttpClientProvider ?? throw new ArgumentNullException(nameof(cytefenHttpClientProvider));
            _contextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(cytefenHttpClientProvider);
            _listProvider = ListOperationProvider.GetOrCreateListInformationProvidersForAzureContextProvider(cytefenHttpClientProvider);
        }

        /// <summary>
        /// Returns every subscription on the list or folder's list. An empty feed yields an empty
        /// list.
        /// </summary>
        public async Task<IReadOnlyList<WebhookInformation>> GetWebhooksAsync(string listOrFolderUrl)
        {
            Guard.IsNotNullOrWhiteSpace(listOrFolderUrl, nameof(listOrFolderUrl));

            var listInformation = await _listProvider.GetListInformationAsync(listOrFolderUrl).ConfigureAwait(false);
            var contextInformation = await _contextInformationProvider.GetContextInformationAsync(listOrFolderUrl).ConfigureAwait(false);

            // The default Guid format puts the hyphenated list id inside the quoted @l alias.
            var requestUrl = $"{contextInformation.WebFullUrl}/_api/web/lists(@l)/subscriptions?@l='{listInformation.Id}'";
            var request = new HttpRequestMessage(HttpMethod.Get, requestUrl);

            using(var client = await _contextProvider.GetCytefenHttpClientAsync(requestUrl).ConfigureAwait(false))
            using(var response = await client.SendAsync(request).ConfigureAwait(false))
            {
                // Checks the status code and throws before any XML is parsed.
                if(!response.IsSuccessStatusCode)
                {
                    throw new Exception($"Error getting webhooks for listUrl {listOrFolderUrl} - statusCode {response.StatusCode}");
                }

                var xElement = await client.GetXElementAsync(requestUrl).ConfigureAwait(false);
                return WebhookInformation.RestXmlFactory.CreateWebhookCollection(xElement);
            }
        }

        /// <summary>
        /// Creates a subscription and returns it as parsed from the response body. The result is
        /// null if the returned entry is flagged null.
        /// </summary>
        public async Task<WebhookInformation> RegisterWebhookAsync(string listOrFolderUrl, string notificationUrl, DateTime expirationDateTime, [CanBeNull] string clientState = null)
        {
            Guard.IsNotNullOrWhiteSpace(listOrFolderUrl, nameof(listOrFolderUrl));
            Guard.IsNotNullOrWhiteSpace(notificationUrl, nameof(notificationUrl));
            // The expiration must be later than the local DateTime.Now. A value equal to now
            // fails.
            Guard.IsGreaterThan(expirationDateTime, DateTime.Now, nameof(expirationDateTime));

            var listInformation = await _listProvider.GetListInformationAsync(listOrFolderUrl).ConfigureAwait(false);
            var contextInformation = await _contextInformationProvider.GetContextInformationAsync(listOrFolderUrl).ConfigureAwait(false);

            // The subscription resource is the REST URL of the list itself, built from the same
            // web URL and list id.
            var objectRestUrl = $"{contextInformation.WebFullUrl}/_api/web/lists(@l)?@l='{listInformation.Id}'";

            var subscriptionRestUrl = $"{contextInformation.WebFullUrl}/_api/web/lists(@l)/subscriptions?@l='{listInformation.Id}'";

            // The clientState default of null is left out of the JSON entirely rather than sent as
            // null.
            var body = new StringContent(CreateWebHookPayload(expirationDateTime, notificationUrl, clientState, objectRestUrl), Encoding.UTF8);


            var request = new HttpRequestMessage(HttpMethod.Post, subscriptionRestUrl)
                          {
                              Content = body
                          };

            // Replaces any content type StringContent set by default with application/json.
            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(RequestContentType);

            using(var client = await _contextProvider.GetCytefenHttpClientAsync(subscriptionRestUrl).ConfigureAwait(false))
            using(var response = await client.SendAsync(request).ConfigureAwait(false))
            {
                if(!response.IsSuccessStatusCode)
                {
                    throw new Exception($"Error register webhook for listUrl {listOrFolderUrl} - statusCode {response.StatusCode}");
                }

                // Reads the created subscription from this POST response rather than issuing a new
                // request.
                var xElement = await response.Content.ReadAsXElementAsync().ConfigureAwait(false);
                return WebhookInformation.RestXmlFactory.CreateWebhookInformation(xElement);
            }
        }

        /// <summary>
        /// Builds the subscription JSON body. Properties whose value is null are omitted. For
        /// example, an update with only an expiration and a clientState produces a body containing
        /// just expirationDateTime and clientState.
        /// </summary>
        [SuppressMessage("ReSharper", "RedundantAnonymousTypePropertyName")]
        private string CreateWebHookPayload(DateTime expirationDateTime, string notificationUrl, string clientState, string resource = null)
        {
            var properties = new
                             {
                                 expirationDateTime = expirationDateTime,
                                 notificationUrl = notificationUrl,
                                 resource = resource,
                                 clientState = clientState
                             };

            return JsonConvert.SerializeObject(properties, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// Deletes one subscription by id from the list resolved from the URL. Guid.Empty is
        /// rejected before any request is made.
        /// </summary>
        public async Task UnRegisterWebhookAsync(string listOrFolderUrl, Guid webHookId)
        {
            Guard.IsNotNullOrWhiteSpace(listOrFolderUrl, nameof(listOrFolderUrl));
            Guard.IsNotNull(webHookId, nameof(webHookId));
            Guard.IsNotEqualTo(Guid.Empty, webHookId, nameof(webHookId));

            var listInformation = await _listProvider.GetListInformationAsync(listOrFolderUrl).ConfigureAwait(false);
            var contextInformation = await _contextInformationProvider.GetContextInformationAsync(listOrFolderUrl).ConfigureAwait(false);

            // Both the list id and the subscription id go in as quoted aliases, @l and @s.
            var subscriptionRestUrl = $"{contextInformation.WebFullUrl}/_api/web/lists(@l)/subscriptions(@s)?@l='{listInformation.Id}'&@s='{webHookId}'";

            var request = new HttpRequestMessage(HttpMethod.Delete, subscriptionRestUrl);

            using(var client = await _contextProvider.GetCytefenHttpClientAsync(subscriptionRestUrl).ConfigureAwait(false))
            using(var response = await client.SendAsync(request).ConfigureAwait(false))
            {
                if(!response.IsSuccessStatusCode)
                {
                    throw new Exception($"Error unRegister webhook for listUrl {listOrFolderUrl} - statusCode {response.StatusCode}");
                }
            }
        }

        /// <summary>
        /// Changes an existing subscription with a PATCH request. The expiration is required and
        /// must be in the future, while clientState and notificationUrl are optional.
        /// </summary>
        public async Task UpdateWebhookAsync(string listOrFolderUrl, Guid webHookId, DateTime expirationDateTime, [CanBeNull] string clientState = null, [CanBeNull] string notificationUrl = null)
        {
            Guard.IsNotNullOrWhiteSpace(listOrFolderUrl, nameof(listOrFolderUrl));
            Guard.IsNotNull(webHookId, nameof(webHookId));
            Guard.IsNotEqualTo(Guid.Empty, webHookId, nameof(webHookId));
            Guard.IsGreaterThan(expirationDateTime, DateTime.Now, nameof(expirationDateTime));

            var listInformation = await _listProvider.GetListInformationAsync(listOrFolderUrl).ConfigureAwait(false);
            var contextInformation = await _contextInformationProvider.GetContextInformationAsync(listOrFolderUrl).ConfigureAwait(false);

            var subscriptionRestUrl = $"{contextInformation.WebFullUrl}/_api/web/lists(@l)/subscriptions(@s)?@l='{listInformation.Id}'&@s='{webHookId}'";

            // No resource is passed here, so the body never includes it. A null notificationUrl or
            // clientState is also left out, so only the supplied values are sent.
            var body = new StringContent(CreateWebHookPayload(expirationDateTime, notificationUrl, clientState), Encoding.UTF8);

            // HttpMethod has no built-in PATCH member in every framework, so the method is created
            // from its name.
            var request = new HttpRequestMessage(new HttpMethod("PATCH"), subscriptionRestUrl)
                          {
                              Content = body
                          };

            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(RequestContentType);

            using(var client = await _contextProvider.GetCytefenHttpClientAsync(subscriptionRestUrl).ConfigureAwait(false))
            using(var response = await client.SendAsync(request).ConfigureAwait(false))
            {
                if(!response.IsSuccessStatusCode)
                {
                    throw new Exception($"Error updating webhook for listUrl {listOrFolderUrl} - statusCode {response.StatusCode}");
                }
            }
        }
    }
}
