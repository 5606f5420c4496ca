/*
 * Gives callers one entry point for icons: site logos through WebIconProvider and CDN file-type
 * icons through IconByCdnProvider, both built on the same client provider. The static factory
 * shares one IconManager per client provider for 24 hours, so callers reuse the icon caches inside
 * its two providers. After expiry the next call creates a fresh IconManager with empty caches.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Tools;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Browsing.Icons
{
    public class IconManager
    {
        [NotNull]
        private static readonly IAppCache PerCytefenHttpClientProviderInstanceCache = CachingHelpers.CreateIsolatedMemoryAppCache();
        private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24);

        [NotNull]
        private readonly WebIconProvider _webIconProvider;
        [NotNull]
        private readonly IconByCdnProvider _iconByCdnProvider;

        /// <summary>
        /// Throws ArgumentNullException for a null provider before the cache is touched. Within the
        /// 24-hour window, repeated calls with the same provider return the same IconManager.
        /// </summary>
        [NotNull]
        public static IconManager GetOrCreateIconManagerForCytefenHttpClientProvider([NotNull] CytefenHttpClientProvider cytefenHttpClientProvider)
        {
            if (cytefenHttpClientProvider == null)
                throw new ArgumentNullException(nameof(cytefenHttpClientProvider));

            return PerCytefenHttpClientProviderInstanceCache.GetOrAdd(cytefenHttpClientProvider,
                ce =>
                {
                    ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                    return new IconManager(cytefenHttpClientProvider);
                });
        }

        /// <summary>
        /// An IconManager built directly skips the shared cache, so it starts with its own empty
        /// icon caches.
        /// </summary>
        public IconManager([NotNull] CytefenHttpClientProvider clientProvider)
        {
            if (clientProvider == null)
                throw new ArgumentNullException(nameof(clientProvider));

            _webIconProvider = new WebIconProvider(clientProvider);
            _iconByCdnProvider = new IconByCdnProvider(clientProvider);
        }

        [NotNull]
        [ItemCanBeNull]
        public Task<Icon> GetWebIconAsync([NotNull] string webUrl, [CanBeNull] ILogger logger = null, CancellationToken? cancellationToken = null)
        {
            return _webIconProvider.GetWebIconAsync(webUrl, logger, cancellationToken);
        }

        [NotNull]
        [ItemCanBeNull]
        public Task<Icon> GetIconByExtensionAsync([NotNull] string urlOrExtension, [CanBeNull] ILogger logger = null,
            CancellationToken? cancellationToken = null)
        {
            return _iconByCdnProvider.GetIconByExtensionAsync(urlOrExtension, logger, cancellationToken);
        }

        [NotNull]
        [ItemCanBeNull]
        public Task<Icon> GetIconByNameAsync([NotNull] string name, [CanBeNull] ILogger logger = null,
            CancellationToken? cancellationToken = null)
        {
            return _iconByCdnProvider.GetIconByNameAsync(name, logger, cancellationToken);
        }
    }
}
