/*
 * Fetches a SharePoint list's schema (list information, views and fields) for a list or folder URL
 * and caches it in memory. GetListSchemaAsync is the only fetch path. It first checks a long-lived
 * cache keyed by root folder URL, then a one-minute task cache keyed by the requested URL, and
 * only after both does it call the context and list operation providers. The view, field, web URL
 * and list URL getters all read from that schema. One provider per CytefenHttpClientProvider is
 * kept in a static cache, and each provider's instance caches last as long as it does.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Migrator.SharePoint.Common.Tools;
using Cytefen.Restful.Shenanigans.Extensions;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.Extended.List;
using Cytefen.Restful.Shenanigans.Information.Field;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.Restful.Shenanigans.Tools;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Schema
{
    /// <summary>
    /// Returns information for the fields used.
    /// </summary>
    internal class ListInformationProvider
    {
        /// <summary>
        /// Keyed by the CytefenHttpClientProvider instance. An entry expires 24 hours after it is
        /// created, and the next call after that builds a new provider whose caches start empty.
        /// </summary>
        [NotNull]
        private static readonly IAppCache PerCytefenHttpClientProviderInstanceCache =
            CachingHelpers.CreateIsolatedMemoryAppCache();

        /// <summary>
        /// Caching duration.
        /// </summary>
        private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24);

        /// <summary>
        /// Caching duration for tasks entries in the cache.
        /// </summary>
        private static readonly TimeSpan TaskCacheTimeToLive = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Holds schemas for CacheTimeToLive, each one keyed by the normalized root folder URL of
        /// its list.
        /// </summary>
        [NotNull]
        private readonly IAppCache _listInformationCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        /// <summary>
        /// Holds fetch results for TaskCacheTimeToLive, keyed by the normalized URL the caller
        /// requested, which may be a subfolder.
        /// </summary>
        [NotNull]
        private readonly IAppCache _listInformationTaskCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        [NotNull]
        private readonly ListOperationProviderExtended _listOperationProviderExtended;

        [NotNull]
        private readonly ContextInformationProvider _contextInformationProvider;

        public ListInformationProvider(CytefenHttpClientProvider httpClientProvider)
        {
            if (  httpClientProvider == null) throw new ArgumentNullException(nameof(httpClientProvider));

            _listOperationProviderExtended = ListOperationProviderExtended.GetOrCreateListOperationProviderExtendedForCytefenHttpClientProvider(httpClientProvider);
            _contextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(httpClientProvider);
        }

        [NotNull]
        public static ListInformationProvider GetOrCreateListOperationProviderExtendedForCytefenHttpClientProvider(
            CytefenHttpClientProvider cytefenHttpClientProvider)
        {
            if (cytefenHttpClientProvider == null) throw new ArgumentNullException(nameof(cytefenHttpClientProvider));

            return PerCytefenHttpClientProviderInstanceCache.GetOrAdd(
                cytefenHttpClientProvider,
                ce =>
                    {
                        ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                        return new ListInformationProvider(cytefenHttpClientProvider);
                    });
        }

        /// <summary>
        /// Invalidates the cache for a specific list or folder URL.
        /// </summary>
        /// <param name="listOrFolderUrl">The list or folder URL to invalidate.</param>
        public void InvalidateCache([NotNull] string listOrFolderUrl)
        {
            // This uses the same normalization helper as GetListSchemaAsync, which is what lets
            // these keys match the ones stored there.
            var normalizedUrl = UrlNormalization.NormalizeRelativeUrlForKeyUsage(listOrFolderUrl);

            // Remove from task cache first
            _listInformationTaskCache.Remove(normalizedUrl);

            // Support invalidating both root and subfolder entries in the cache:
            // If normalizedUrl is a subfolder, also remove the root entry
            var (matchedKey, _) = _listInformationCache.TryGetClosestMatchByPathIncludeResolvedKey<ListInformationExtended>(normalizedUrl);
            // Schemas are added only under root folder URLs, so invalidating a subfolder URL drops
            // the whole list's schema. Task entries stored under other requested URLs stay until
            // their one-minute expiry.
            if (matchedKey != null)
            {
                _listInformationCache.Remove(matchedKey);
            }
        }

        public async Task<ListInformationExtendedWithFieldDictionary> GetListSchemaAsync(
            [NotNull] string listOrFolderUrl,
            ILogger logger = null,
            CancellationToken? cancellationToken = null)
        {
            // Only null is rejected here, while the other getters in this class also reject empty
            // and whitespace URLs before calling in.
            if (listOrFolderUrl == null) throw new ArgumentNullException(nameof(listOrFolderUrl));

            var normalizedUrl = UrlNormalization.NormalizeRelativeUrlForKeyUsage(listOrFolderUrl);

            // Fast path: use path-based lookup that can match any subfolder beneath a cached root list.
            // This eliminates the expensive API call when browsing subfolders of a cached list.
            var cacheHit = _listInformationCache.TryGetClosestMatchByPath<ListInformationExtendedWithFieldDictionary>(normalizedUrl);
            // A hit returns without touching the task cache or the network, and without checking
            // the cancellation token.
            if (cacheHit != null) return cacheHit;

            var result = await _listInformationTaskCache.GetOrAddAsync(normalizedUrl, async ce =>
            {                
                // The short expiry limits how long a result kept under a requested URL can be
                // served from the task cache.
                ce.AbsoluteExpirationRelativeToNow = TaskCacheTimeToLive;

                // The context lookup gets the caller's original URL, not the normalized key, and
                // supplies the web URL that the list fetch needs.
                var webUrl = (await _contextInformationProvider.GetContextInformationAsync(listOrFolderUrl, logger).ConfigureAwait(false)).WebFullUrl;

                var rootFolderListInformation = await _listOperationProviderExtended.GetListInformationUncachedAsync(
                    webUrl, listOrFolderUrl).ConfigureAwait(false);

                // Always cache under the root folder's URL
                var rootFolderUrl = UrlNormalization.NormalizeRelativeUrlForKeyUsage(
                    rootFolderListInformation.RootFolder.ServerRelativeUrl);

                var listSchema = new ListInformationExtendedWithFieldDictionary(rootFolderListInformation);

                // For example, a request for /sites/a/Docs/Folder1 fetches the Docs list, and the
                // schema is stored under the normalized form of /sites/a/Docs. A later request for
                // /sites/a/Docs/Folder2 can then be served by the path lookup above.
                _listInformationCache.Add(
                    rootFolderUrl,
                    listSchema,
                    CacheTimeToLive);

                return listSchema;
            }).ConfigureAwait(false);

            // The token is checked only after the fetch has finished and is never passed to it.
            // Cancelling therefore does not stop the request; it only makes this caller throw
            // OperationCanceledException instead of returning.
            cancellationToken?.ThrowIfCancellationRequested();

            return result;
        }

        [ItemCanBeNull]
        internal async Task<string> GetWebUrlByListOrFolderUrlAsync(
            [NotNull] string listOrFolderUrl,
            ILogger logger = null,
            CancellationToken? cancellationToken = null)
        {
            // Whitespace-only URLs are also rejected, with ArgumentNullException.
            if (string.IsNullOrWhiteSpace(listOrFolderUrl)) throw new ArgumentNullException(nameof(listOrFolderUrl));

            var listInformationExtendedWithFields = await GetListSchemaAsync(listOrFolderUrl, logger, cancellationToken).ConfigureAwait(false);

            if (listInformationExtendedWithFields == null)
                return null;

            var listRestUrl = listInformationExtendedWithFields.ListInformation.ObjectRestUrl;
            var apiStart = listRestUrl.IndexOf("/_api/", StringComparison.OrdinalIgnoreCase);

            // A URL with no "/_api/" segment, or with one at position 0, gives null.
            return apiStart > 0 ? listRestUrl.Substring(0, apiStart) : null;
        }

        public async Task<IReadOnlyList<ViewInformationExtended>> GetViewsAsync(
            [NotNull] string listOrFolderUrl,
            ILogger logger = null,
            CancellationToken? cancellationToken = null)
        {
            if (string.IsNullOrWhiteSpace(listOrFolderUrl)) throw new ArgumentNullException(nameof(listOrFolderUrl));

            var listInformationExtended = await GetListSchemaAsync(listOrFolderUrl, logger, cancellationToken).ConfigureAwait(false);

            // The views come from the same cached schema as the fields, so they reflect whatever
            // was fetched when that schema was cached.
            return listInformationExtended.ListInformation.Views;
        }

        /// <summary>
        /// Gets a view by name. Fetches all views and finds one that matches the specified name. Comparison is case-insensitive.
        /// </summary>
        /// <param name="listOrFolderUrl">The list or folder URL.</param>
        /// <param name="viewName">The name of the view.</param>
        /// <param name="logger">Optional logger.</param>
        /// <param name="cancellationToken">Optional cancellation token.</param>
        public async Task<ViewInformationExtended> GetViewByInternalNameAsync(
            [NotNull] string listOrFolderUrl,
            string viewName,
            ILogger logger = null,
            CancellationToken? cancellationToken = null)
        {
            if (string.IsNullOrWhiteSpace(listOrFolderUrl)) throw new ArgumentNullException(nameof(listOrFolderUrl));

            var allViews = await GetViewsAsync(listOrFolderUrl, logger, cancellationToken).ConfigureAwait(false);

            var view = allViews.FirstOrDefault(
                v =>
                {
                    // The internal name is the last URL segment without its extension, so
                    // /sites/a/Docs/Forms/AllItems.aspx matches "allitems". A trailing slash
                    // leaves an empty segment, and the Title is compared instead, which is the
                    // same rule SharePointView.InternalName uses.
                    var lastSegment = v.ServerRelativeUrl.Split('/').LastOrDefault();
                    return (string.IsNullOrWhiteSpace(lastSegment) ? v.Title : Path.GetFileNameWithoutExtension(lastSegment)).Equals(
                        viewName,
                        StringComparison.OrdinalIgnoreCase);
                });

            // A miss, including a null viewName, throws a plain Exception rather than returning
            // null.
            if (view == null) throw new Exception($"View with name {viewName} not found");

            return view;
        }

        /// <summary>
        /// Gets a view by id. Fetches all views and finds one that matches the specified view ID.
        /// </summary>
        /// <param name="listOrFolderUrl">The list or folder URL.</param>
        /// <param name="viewId">The view ID.</param>
        /// <param name="logger">Optional logger.</param>
        /// <param name="cancellationToken">Optional cancellation token.</param>
        public async Task<ViewInformationExtended> GetViewByIdAsync(
            [NotNull] string listOrFolderUrl,
            Guid viewId,
            ILogger logger = null,
            CancellationToken? cancellationToken = null)
        {
            if (string.IsNullOrWhiteSpace(listOrFolderUrl)) throw new ArgumentNullException(nameof(listOrFolderUrl));

            var allViews = await GetViewsAsync(listOrFolderUrl, logger, cancellationToken).ConfigureAwait(false);

            var view = allViews.FirstOrDefault(v => v.Id.Equals(viewId));

            // Unlike GetDefaultViewAsync, a missing view throws here instead of returning null.
            if (view == null) throw new Exception($"View with id {viewId} not found");

            return view;
        }

        public async Task<IReadOnlyDictionary<string, FieldInformation>> GetFieldsAsync(
            [NotNull] string listOrFolderUrl,
            ILogger logger = null,
            CancellationToken? cancellationToken = null)
        {
            if (string.IsNullOrWhiteSpace(listOrFolderUrl)) throw new ArgumentNullException(nameof(listOrFolderUrl));

            var listInformationExtended = await GetListSchemaAsync(listOrFolderUrl, logger, cancellationToken).ConfigureAwait(false);

            return listInformationExtended.Fields;
        }

        public async Task<ViewInformationExtended> GetDefaultViewAsync(
            string listOrFolderUrl,
            ILogger logger = null,
            CancellationToken? cancellationToken = null)
        {
            var allViews = await GetViewsAsync(listOrFolderUrl, logger, cancellationToken).ConfigureAwait(false);

            // Returns null when no view is flagged as default; if several are flagged, the first
            // in list order wins.
            return allViews.FirstOrDefault(view => view.DefaultView);
        }

        public async Task<string> GetListUrlAsync(
            string listOrFolderUrl,
            ILogger logger = null,
            CancellationToken? cancellationToken = null)
        {
            var listInformationExtendedWithFieldDictionary = await this.GetListSchemaAsync(listOrFolderUrl, logger, cancellationToken).ConfigureAwait(false);

            // listOrFolderUrl must be absolute, because the Uri constructor throws
            // UriFormatException for a relative one, and by then the schema has already been
            // fetched.
            var serverUrl = new Uri(listOrFolderUrl).GetLeftPart(UriPartial.Authority);

            return serverUrl + listInformationExtendedWithFieldDictionary.ListInformation.RootFolder.ServerRelativeUrl;
        }
    }
}
