/*
 * Fetches list information through the REST API and caches it, including the root folder, fields,
 * views and content types with their schema XML. Lookups go either by list or folder URL, cached
 * by normalized relative URL, or by list id, cached by Guid. Each cached call hands off to a
 * matching uncached method. That method builds the request URL, sends a GET through a client for
 * the web URL and turns the returned XML into ListInformationExtended. Cached entries and the
 * shared per-client-provider instances all expire 24 hours after they are created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.HttpClients.Exceptions;
using Cytefen.MagicMirror;
using Cytefen.Migrator.SharePoint.Common.Tools;
using Cytefen.Restful.Shenanigans.Information.Capabilities;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.Field;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.Restful.Shenanigans.Information.View;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Services.ContextInformation;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Extended.List
{
    [PublicAPI]
    public class ListOperationProviderExtended
    {
        /// <summary>
        /// Public, so instances can also be built outside the shared cache. The context URL
        /// provider still comes from its own per-client-provider factory.
        /// </summary>
        public ListOperationProviderExtended (CytefenHttpClientProvider contextProvider)
        {
            this._contextProvider =
                  contextProvider
                  ?? throw new ArgumentNullException (nameof (contextProvider));
            this._contextUrlsProvider =
                  ContextUrlsProvider.GetOrCreateContextUrlsProviderForCytefenHttpClientProvider (contextProvider);
        }

        [NotNull]
        public static ListOperationProviderExtended GetOrCreateListOperationProviderExtendedForCytefenHttpClientProvider (
            CytefenHttpClientProvider cytefenHttpClientProvider)
        {
            if (cytefenHttpClientProvider == null) {
                throw new ArgumentNullException (nameof (cytefenHttpClientProvider));
            }

            // The factory runs only on a miss, and the entry lives 24 hours from creation whether
            // or not it is used.
            return PerCytefenHttpClientProviderInstanceCache.GetOrAdd (
                cytefenHttpClientProvider,
                ce => {
                    ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                    return new ListOperationProviderExtended (cytefenHttpClientProvider);
                });
        }

        #region Private Fields

        [NotNull]
        private static readonly IAppCache PerCytefenHttpClientProviderInstanceCache = CachingHelpers
           .CreateIsolatedMemoryAppCache ();

        [NotNull]
        private readonly CytefenHttpClientProvider _contextProvider;

        [NotNull] private readonly IContextWebProvider _contextUrlsProvider;

        /// <summary>
        /// Shared by both URL overloads, so a list cached through one overload is returned by the
        /// other when their normalized keys match.
        /// </summary>
        [NotNull]
        private readonly IAppCache _listInformationCache = CachingHelpers.CreateIsolatedMemoryAppCache ();

        /// <summary>
        /// Keyed by list id alone. The web URL of the first call that misses is the one queried,
        /// and later calls with another webUrl get that same entry.
        /// </summary>
        [NotNull]
        private readonly IAppCache _listInformationByIdCache = CachingHelpers.CreateIsolatedMemoryAppCache ();

        private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours (24);

        #endregion

        #region List Information By Url

        /// <summary>
        /// Works out the web by asking the context provider about the given URL, then runs the
        /// uncached query; the context lookup happens only on a miss. The key comes from
        /// listOrFolderUrl as given, with no folder stripping, so here a folder URL and its list
        /// URL are separate entries.
        /// </summary>
        [NotNull]
        public Task<ListInformationExtended> GetListInformationAsync ([NotNull] string listOrFolderUrl) =>
            this._listInformationCache.GetOrAddAsync (
                UrlNormalization.NormalizeRelativeUrlForKeyUsage (
                    listOrFolderUrl),
                async ce => {
                    ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                    string webUrl =
                          (await this._contextUrlsProvider
                              .GetContextWebInformationAsync (listOrFolderUrl)
                              .ConfigureAwait (false))
                        .WebFullUrl;
                    return await this.GetListInformationUncachedAsync (webUrl, listOrFolderUrl)
                       .ConfigureAwait (false);
                });


        [NotNull]
        public Task<ListInformationExtended> GetListInformationAsync (
            [NotNull] string webUrl,
            [NotNull] string listUrlOrFolder)
        {
            // This transformation was "moved up" from calls to GetListInformationUncachedAsync to ensure the results are cached correctly for client code that calls it.
            listUrlOrFolder = ListOperationProvider.TryStripFoldersFromListUrl (
                webUrl,
                listUrlOrFolder);

            // The lambda captures the caller's webUrl and the stripped URL; on a cache hit neither
            // of them is used.
            return this._listInformationCache.GetOrAddAsync (
                UrlNormalization.NormalizeRelativeUrlForKeyUsage (listUrlOrFolder),
                ce => {
                    ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                    return this.GetListInformationUncachedAsync (webUrl, listUrlOrFolder);
                });
        }

        [NotNull]
        public async Task<ListInformationExtended> GetListInformationUncachedAsync (
            [NotNull] string webUrl,
            [NotNull] string listUrl)
        {
            if (listUrl == null) {
                throw new ArgumentNullException (nameof (listUrl));
            }

            // The length check keeps a lone "/" as it is, while "/sites/a/Lists/Docs/" becomes
            // "/sites/a/Lists/Docs".
            if (listUrl.Length > 1) {
                listUrl = listUrl.TrimEnd ('/');
            }

            // Host-relative form, which is the value that ends up in the @l alias.
            CytefenUrl relativeListUrlForUseInUrlParam = new CytefenUrl (listUrl).GetHostRelativeUrl ();

            // The client is disposed when the using block ends, after the response XML has been
            // read.
            using (CytefenHttpClient client = await this._contextProvider
                      .GetCytefenHttpClientAsync (webUrl)
                      .ConfigureAwait (false)) {
                string requestUrl;

                // Capabilities are queried on every uncached call and decide how the list path is
                // encoded.
                var capabilities = await this._contextProvider.GetCapabilitiesAsync (webUrl)
                   .ConfigureAwait (false);

                // With resource-path support, three encodings run in order: resource-path
                // characters, REST string-parameter encoding, then URI escaping. Reordering them
                // changes the resulting string. Without that support only the string-parameter
                // encoding runs, and both branches build the same request text around @l.
                if (capabilities.SupportsResourcePaths) {
                    relativeListUrlForUseInUrlParam =
                        (CytefenUrl)RestfulUrlTools.EncodeCharactersForResourcePath ((string)relativeListUrlForUseInUrlParam);

                    relativeListUrlForUseInUrlParam =
                        (CytefenUrl)RestfulUrlTools.EncodeValueForRestStringParameter ((string)relativeListUrlForUseInUrlParam);

                    relativeListUrlForUseInUrlParam =
                        (CytefenUrl)Uri.EscapeUriString (relativeListUrlForUseInUrlParam);

                    // getList(@l) passes the path as an alias value inside single quotes. $expand
                    // and $select bring in the root folder, fields, views and content types with
                    // their schema XML in one call.
                    requestUrl = UrlTools.CombineUrls (
                        webUrl,
                        $"_api/web/getList(@l)?$expand=RootFolder,Fields,Views,ContentTypes&$select=*,Fields/SchemaXml,Views/ListViewXml,ContentTypes/SchemaXml&@l='{relativeListUrlForUseInUrlParam}'");
                } else {
                    relativeListUrlForUseInUrlParam =
                        (CytefenUrl)RestfulUrlTools.EncodeValueForRestStringParameter ((string)relativeListUrlForUseInUrlParam);

                    requestUrl = UrlTools.CombineUrls (
                        webUrl,
                        $"_api/web/getList(@l)?$expand=RootFolder,Fields,Views,ContentTypes&$select=*,Fields/SchemaXml,Views/ListViewXml,ContentTypes/SchemaXml&@l='{relativeListUrlForUseInUrlParam}'");
                }

                return ListInformationExtended.RestXmlFactoryExtended.CreateListInformation (
                    await client.GetXElementAsync (requestUrl).ConfigureAwait (false));
            }
        }

        #endregion

        #region List Information By ID

        [NotNull]
        public Task<ListInformationExtended> GetListInformationAsync ([NotNull] string webUrl, Guid listId) =>
            this._listInformationByIdCache.GetOrAddAsync (
                listId,
                ce => {
                    ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                    return this.GetListInformationUncachedAsync (webUrl, listId);
                });


        [NotNull]
        public async Task<ListInformationExtended> GetListInformationUncachedAsync ([NotNull] string webUrl, Guid listId)
        {
            using (CytefenHttpClient client = await this._contextProvider.GetCytefenHttpClientAsync (webUrl)
                      .ConfigureAwait (false)) {
                // The Guid uses its default ToString format, 32 hex digits with hyphens, inside
                // guid'...'. The same expand and select as the URL lookup give a result of the
                // same shape.
                string requestUrl = UrlTools.CombineUrls (
                    webUrl,
                    $"_api/web/Lists(guid'{listId}')?$expand=RootFolder,Fields,Views,ContentTypes&$select=*,Fields/SchemaXml,Views/ListViewXml,ContentTypes/SchemaXml");

                return ListInformationExtended.RestXmlFactoryExtended.CreateListInformation (
                    await client.GetXElementAsync (requestUrl).ConfigureAwait (false));
            }
        }

        #endregion
    }
}
