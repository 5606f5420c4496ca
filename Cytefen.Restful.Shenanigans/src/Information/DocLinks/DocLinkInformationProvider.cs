/*
 * Resolves a document or list item into its item, list and web information by chaining three
 * operation providers. Each lookup fetches the item first, then the list, then the web from the
 * list's ParentWebUrl, so the web call cannot start until the list result has arrived. A null from
 * any step becomes an exception that names the URL or id, so callers never receive a partial
 * DocLinkInformation. Instances are shared per CytefenHttpClientProvider through a static cache
 * with a 30-minute absolute lifetime. Each instance takes its three operation providers from their
 * own per-client-provider factories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Item;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.Restful.Shenanigans.Information.Web;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.UrlUtilities;
using CommunityToolkit.Diagnostics;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.DocLinks
{
    /// <summary>
    /// Bundles the three results for one item. The constructor rejects nulls, so every property is
    /// non-null once the object exists.
    /// </summary>
    internal class DocLinkInformation
    {
        [NotNull]
        public WebInformation WebInfo { get; }
        [NotNull]
        public ListInformation ListInfo { get; }
        [NotNull]
        public ItemInformation ItemInfo { get; }

        // Just to make the syntax a bit more intuitive when using DocLinkInformation
        public int Id => ItemInfo.Id;
        
        public DocLinkInformation (
            [NotNull] WebInformation webInformation,
            [NotNull] ListInformation listInformation,
            [NotNull] ItemInformation itemInformation)
        {
            Guard.IsNotNull (webInformation, nameof (webInformation));
            Guard.IsNotNull (listInformation, nameof (listInformation));
            Guard.IsNotNull (itemInformation, nameof (itemInformation));

            WebInfo = webInformation;
            ListInfo = listInformation;
            ItemInfo = itemInformation;
        }

    }

    internal class DocLinkInformationProvider
    {
        [NotNull]
        private readonly ListOperationProvider _listOperationProvider;
        [NotNull]
        private readonly WebOperationProvider _webOperationProvider;
        [NotNull]
        private readonly ItemOperationProvider _itemOperationProvider;

        /// <summary>
        /// Static and keyed by the client provider instance, so every caller with the same provider
        /// shares one DocLinkInformationProvider until the entry expires.
        /// </summary>
        [NotNull]
        private static readonly IAppCache PerCytefenHttpClientProviderInstanceCache = CachingHelpers
           .CreateIsolatedMemoryAppCache ();

        [NotNull]
        private readonly IAppCache _itemCache = CachingHelpers.CreateIsolatedMemoryAppCache ();

        /// <summary>
        /// Applied as an absolute expiration: 30 minutes after creation, the next call builds a
        /// fresh provider even if the old one was in constant use.
        /// </summary>
        private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromMinutes (30);


        [NotNull]
        public static DocLinkInformationProvider GetOrCreateDocLinkInformationProvidersForAzureContextProvider (
            CytefenHttpClientProvider clientProvider)
        {
            if (clientProvider == null) {
                throw new ArgumentNullException (nameof (clientProvider));
            }

            // The factory runs only on a cache miss. If the cache yields null, an
            // InvalidOperationException is thrown, so the method never returns null.
            return PerCytefenHttpClientProviderInstanceCache.GetOrAdd (
                       clientProvider,
                       ce => {
                           ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                           return new DocLinkInformationProvider (clientProvider);
                       })
             ?? throw new InvalidOperationException ();
        }

        /// <summary>
        /// Public, so callers can also build an instance outside the shared cache; the three
        /// operation providers still come from their own shared factories.
        /// </summary>
        public DocLinkInformationProvider (CytefenHttpClientProvider cytefenHttpClientProvider)
        {
            Guard.IsNotNull (cytefenHttpClientProvider, nameof (cytefenHttpClientProvider));

            this._listOperationProvider =
                  ListOperationProvider.GetOrCreateListInformationProvidersForAzureContextProvider (
                      cytefenHttpClientProvider);

            this._webOperationProvider =
                WebOperationProvider.GetOrCreateWebInformationProviderForAzureContextProvider (
                    cytefenHttpClientProvider);
            this._itemOperationProvider =
                  ItemOperationProvider.GetOrCreateItemInformationProvidersForAzureContextProvider (
                      cytefenHttpClientProvider);
        }

        /// <summary>
        /// Gets an informational set of structures for the document at the <paramref name="url" />.
        /// </summary>
        /// <param name="url">
        /// The URL of the document - encoded, like in the database.
        /// </param>
        /// <param name="logger">Logging interface for debugging HTTP calls.</param>
        public async Task<DocLinkInformation> GetFileInformationAsync (string url, ILogger logger)
        {
            // The url goes unchanged to the item lookup. Only the list lookup uses the trimmed
            // form, and the logger reaches only the item call.
            Guard.IsNotNullOrEmpty (url, nameof (url));

            var itemInformation = await this._itemOperationProvider.GetItemInformationAsync (url, logger)
               .ConfigureAwait (false)
             ?? throw new Exception ("Unable to retrieve item information for item with url " + url);

            // The list is looked up by the URL that TrimFileFromUrl returns, not by the document
            // URL itself.
            string listUrl = UrlTools.TrimFileFromUrl (url);
            var listInformation = await this._listOperationProvider.GetListInformationAsync (listUrl)
               .ConfigureAwait (false)
             ?? throw new Exception ("Unable to retrieve list information for item with url " + url);


            // Has to come after the list call, because ParentWebUrl is read from the list result.
            var webInformation = await this._webOperationProvider
               .GetWebInformationAsync (listInformation.ParentWebUrl).ConfigureAwait (false)
             ?? throw new Exception ("Unable to retrieve web information for item with url " + url);


            return new DocLinkInformation (webInformation, listInformation, itemInformation);
        }

        /// <summary>
        /// Gets an informational set of structures for the document at the <paramref name="itemId" />
        /// </summary>
        /// <param name="listUrl">The url of the list where our item is located - key cannot be null!</param>
        /// <param name="itemId">The ID of the item in the SharePoint list.</param>
        /// <param name="logger">Logging interface for debugging HTTP calls.</param>
        public async Task<DocLinkInformation> GetGenericItemInformationAsync (
            string listUrl,
            int itemId,
            ILogger logger)
        {
            Guard.IsNotNullOrEmpty (listUrl, nameof (listUrl));
            // IsGreaterThan with -1 accepts 0 and above: 0 passes, while -1 throws before any
            // request is made.
            Guard.IsGreaterThan (itemId, -1, nameof (itemId));

            // Unlike GetFileInformationAsync, the item is fetched by list URL and id, and listUrl
            // is used as given for the list lookup, with no trimming.
            var itemInformation =
                  await this._itemOperationProvider.GetItemWithMetadataInList (listUrl, itemId, logger)
                     .ConfigureAwait (false)
                ?? throw new Exception (
                       $"Unable to retrieve item information for item with id {itemId} list url {listUrl}");

            var listInformation =
                  await this._listOperationProvider.GetListInformationAsync (listUrl)
                     .ConfigureAwait (false)
                ?? throw new Exception ("Unable to retrieve list information for url " + listUrl);
            var webInformation =
                  await this._webOperationProvider.GetWebInformationAsync (listInformation.ParentWebUrl)
                     .ConfigureAwait (false)
                ?? throw new Exception ("Unable to retrieve web information for url " + listUrl);

            return new DocLinkInformation (webInformation, listInformation, itemInformation);
        }

        /// <summary>
        /// Gets an informational set of structures for the documents with the IDs in <paramref name="itemId" />
        /// </summary>
        /// <param name="listUrl">The url of the list where our item is located - key cannot be null!</param>
        /// <param name="itemId">The ID of the items in the SharePoint list.</param>
        /// <param name="logger">Logging interface for debugging HTTP calls.</param>
        public async Task<IReadOnlyList<DocLinkInformation>> GetGenericItemInformationAsync (
            string listUrl,
            IReadOnlyList<int> itemId,
            ILogger logger)
        {
            Guard.IsNotNullOrEmpty (listUrl, nameof (listUrl));
            // A null or empty id list throws here, before any request is made.
            Guard.IsNotNull (itemId, nameof (itemId));
            Guard.IsNotEmpty (itemId, nameof (itemId));

            // All items come from one query built by GetItemsByIdAsync. The list and web are then
            // fetched once and shared by every returned DocLinkInformation.
            IReadOnlyList<ItemInformation> items =
                await GetItemsByIdAsync (listUrl, itemId, logger).ConfigureAwait (false);

            var listInformation =
                  await this._listOperationProvider.GetListInformationAsync (listUrl)
                     .ConfigureAwait (false)
                ?? throw new Exception ("Unable to retrieve list information for url " + listUrl);
            var webInformation =
                  await this._webOperationProvider.GetWebInformationAsync (listInformation.ParentWebUrl)
                     .ConfigureAwait (false)
                ?? throw new Exception ("Unable to retrieve web information for url " + listUrl);

            // The result count follows what the item query returned, not how many ids were
            // requested.
            return items.Select (
                            i => new DocLinkInformation (webInformation, listInformation, i))
                        .ToList ();
        }

        private async Task<IReadOnlyList<ItemInformation>> GetItemsByIdAsync (
            string listUrl,
            IEnumerable<int> itemIdList,
            ILogger logger)
        {
            // Builds a CAML In condition on the ID field. For ids 3 and 7 the element is
            // <In><FieldRef Name="ID" /><Values><Value Type="Number">3</Value><Value
            // Type="Number">7</Value></Values></In>. The ids are ints, so their text always parses
            // as XML.
            var idnums = itemIdList.Select (itemId => $"<Value Type=\"Number\">{itemId}</Value>");

            var matchIds =
                XElement.Parse ($"<In><FieldRef Name=\"ID\" /><Values>{string.Join ("", idnums)}</Values></In>");
            return await this._itemOperationProvider.GetItemsInList (listUrl, matchIds, logger)
               .ConfigureAwait (false);
        }
    }
}
