/*
 * Reads an item's version history over REST and turns each Atom entry into version information.
 * GetItemVersionsAsync asks the list-info provider for the list's web url and REST url, appends
 * items({id})/versions, fetches the feed with a client for that web, and maps each entry through
 * ItemVersionInformation.RestXmlFactory. The static getter shares one provider per client provider
 * through a static memory cache, so callers reuse it and its list-info provider until the cached
 * entry expires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Item.Versions.Interfaces;
using Cytefen.Restful.Shenanigans.Information.RequiredInfo;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Item.Versions
{
    /// <summary>
    /// Reads the versions of list items (GET {list}/items({id})/versions).
    /// </summary>
    public class ItemVersionOperationProvider
    {
        /// <summary>
        /// Static, so every instance and every call of the getter share this one cache, keyed by
        /// the client provider object.
        /// </summary>
        [NotNull]
        private static readonly IAppCache PerClientProviderCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24);

        [NotNull] private readonly CytefenHttpClientProvider _clientProvider;
        [NotNull] private readonly RequiredListInfoProvider _requiredListInfoProvider;

        /// <summary>
        /// One provider per client provider, kept for 24 hours.
        /// </summary>
        [NotNull]
        public static ItemVersionOperationProvider GetOrCreateItemVersionInformationProvidersForAzureContextProvider([NotNull] CytefenHttpClientProvider clientProvider)
        {
            if (clientProvider == null) throw new ArgumentNullException(nameof(clientProvider));

            // The factory runs when no entry is cached for this client provider. It sets a 24-hour
            // absolute expiry, after which the next call builds a new provider.
            return PerClientProviderCache.GetOrAdd(clientProvider, ce =>
            {
                ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                return new ItemVersionOperationProvider(clientProvider);
            });
        }

        public ItemVersionOperationProvider([NotNull] CytefenHttpClientProvider clientProvider)
        {
            _clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
            // The list-info provider is also taken from a per-client-provider getter rather than
            // created here.
            _requiredListInfoProvider = RequiredListInfoProvider.GetOrCreateRegionalSettingsProviderForClientProvider(clientProvider);
        }

        /// <summary>
        /// All versions of the item, in the order SharePoint sends them.
        /// </summary>
        [NotNull, ItemNotNull]
        public async Task<IReadOnlyList<IItemVersionInformation>> GetItemVersionsAsync([NotNull] string listUrl, int itemId, [CanBeNull] ILogger logger = null)
        {
            // A null, empty or whitespace url throws ArgumentNullException, and an id of 0 or
            // below throws ArgumentOutOfRangeException, both before any request is made.
            if (string.IsNullOrWhiteSpace(listUrl)) throw new ArgumentNullException(nameof(listUrl));
            if (itemId <= 0) throw new ArgumentOutOfRangeException(nameof(itemId), "Value must be a valid Id, i.e. greater than 0");

            // Only the web url and the list's REST url are used; the other two parts are
            // discarded.
            var (targetWebUrl, listRestUrl, _, _) = await _requiredListInfoProvider.GetRequiredListInformationAsync(listUrl, logger).ConfigureAwait(false);
            var requestUrl = UrlTools.CombineUrls(listRestUrl, $"items({itemId})/versions");

            // The client is created for the list's web and disposed when the request and parsing
            // end.
            using (var client = await _clientProvider.GetCytefenHttpClientAsync(targetWebUrl).ConfigureAwait(false))
            {
                var feed = await client.GetXElementAsync(requestUrl).ConfigureAwait(false);
                // Only direct entry children of the feed are read. The caller's listUrl, not the
                // REST url, is passed to each version. No sorting is done, so the order is the
                // feed's.
                return feed.Elements(ItemVersionInformation.RestXmlFactory.XmlNames.Entry)
                           .Select(entry => ItemVersionInformation.RestXmlFactory.Create(entry, listUrl))
                           .ToList();
            }
        }
    }
}
