/*
 * Caches a web's property bag per web URL and fetches it from an uncached reader only on a miss. A
 * static factory keeps one cached reader per CytefenHttpClientProvider for a day. It builds a
 * WebPropertiesReader over that provider and a context URLs provider, and reuses the context
 * provider for the cached reader. GetPropertiesAsync first resolves the given path to the full URL
 * of its web, then uses that URL as the cache key. As a result, different paths inside the same
 * web share one entry, which expires two hours after it is created unless another lifetime is
 * passed.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Diagnostics;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model.Properties;
using Cytefen.SharePoint.Abstractions.Services.ContextInformation;
using Cytefen.SharePoint.Abstractions.Services.WebInformation;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Information.Web
{
    public class CachedWebPropertiesReader : ICachedWebPropertiesReader
    {
        /// <summary>
        /// Shared by every instance and keyed by the client provider object itself, so two distinct
        /// provider instances get separate readers.
        /// </summary>
        [NotNull]
        private static readonly IAppCache PerCytefenHttpClientProviderCachedWebPropertiesReaderCache =
            CachingHelpers.CreateIsolatedMemoryAppCache();

        /// <summary>
        /// Lifetime of each per-provider reader; after it passes, the next call builds a fresh
        /// reader with an empty property cache.
        /// </summary>
        private static readonly TimeSpan PerCytefenHttpClientProviderCachedWebPropertiesReaderCacheCacheTimeToLive =
            TimeSpan.FromDays(1);

        /// <summary>
        /// Returns the reader held for this provider, or builds and stores one on first use. The
        /// built reader takes the default two-hour lifetime and its own cache.
        /// </summary>
        [NotNull]
        public static CachedWebPropertiesReader GetOrCreateWebInformationProviderForAzureContextProvider(
            [NotNull] CytefenHttpClientProvider clientProvider
        )
        {
            Guard.IsNotNull(clientProvider, nameof(clientProvider));

            return PerCytefenHttpClientProviderCachedWebPropertiesReaderCache.GetOrAdd(
                /*key:*/ clientProvider,
                /*valueFactory:*/ ce =>
                {
                    ce.AbsoluteExpirationRelativeToNow =
                        PerCytefenHttpClientProviderCachedWebPropertiesReaderCacheCacheTimeToLive;

                    // The same context provider instance feeds both the uncached reader and the
                    // cached wrapper, so both resolve paths the same way.
                    var contextInformationProvider = ContextUrlsProvider
                        .GetOrCreateContextUrlsProviderForCytefenHttpClientProvider(
                            clientProvider
                        );

                    var webPropertiesReader = new WebPropertiesReader(
                        clientProvider,
                        contextInformationProvider
                    );

                    return new CachedWebPropertiesReader(
                        webPropertiesReader,
                        contextInformationProvider
                    );
                }
            );
        }

        [NotNull]
        private readonly IWebPropertiesReader _uncachedWebPropertiesReader;

        [NotNull]
        private readonly IContextWebProvider _contextWebProvider;

        [NotNull]
        private readonly IAppCache _cache = CachingHelpers.CreateIsolatedMemoryAppCache();

        private readonly TimeSpan _cacheTimeToLive;

        /// <summary>
        /// Prefixed to the web URL to form the entry key, keeping these keys apart from any other
        /// keys in a shared cache.
        /// </summary>
        [NotNull]
        private const string CachePrefixKey = "CachePrefixKey|";

        /// <summary>
        /// A null cache gets a new isolated cache, and a null lifetime becomes two hours.
        /// </summary>
        public CachedWebPropertiesReader(
            [NotNull] IWebPropertiesReader uncachedWebPropertiesReader,
            [NotNull] IContextWebProvider contextWebProvider,
            IAppCache cache = null,
            TimeSpan? cacheTimeToLive = null
        )
        {
            Guard.IsNotNull(uncachedWebPropertiesReader, nameof(uncachedWebPropertiesReader));
            Guard.IsNotNull(contextWebProvider, nameof(contextWebProvider));

            _uncachedWebPropertiesReader = uncachedWebPropertiesReader;
            _contextWebProvider = contextWebProvider;
            _cache = cache ?? CachingHelpers.CreateIsolatedMemoryAppCache();
            _cacheTimeToLive = cacheTimeToLive ?? TimeSpan.FromHours(2);
        }

        /// <summary>
        /// Lets callers pass a plain IMemoryCache, which is wrapped and handed to the main
        /// constructor.
        /// </summary>
        public CachedWebPropertiesReader(
            [NotNull] IWebPropertiesReader uncachedWebPropertiesReader,
            [NotNull] IContextWebProvider contextWebProvider,
            [NotNull] IMemoryCache cache,
            TimeSpan? cacheTimeToLive = null
        )
            : this(
                uncachedWebPropertiesReader,
                contextWebProvider,
                CachingHelpers.WrapMemoryCacheInAppCache(cache),
                cacheTimeToLive
            )
        {
        }

        public async Task<IPropertyBag> GetPropertiesAsync(string propertiesOwnerPath)
        {
            Guard.IsNotNullOrWhiteSpace(propertiesOwnerPath, nameof(propertiesOwnerPath));

            // Resolving the web first means a path to a list or file inside a web maps to that
            // web's entry rather than getting its own.
            var contextWebInformation = await _contextWebProvider
                .GetContextWebInformationAsync(propertiesOwnerPath)
                .ConfigureAwait(false);

            var webUrl = contextWebInformation.WebFullUrl;

            // For a web URL W, the key is "CachePrefixKey|" followed by W; the factory runs only
            // when no live entry exists for that key.
            return await _cache.GetOrAddAsync(
                /*key:*/ CachePrefixKey + webUrl,
                /*valueFactory:*/ entry =>
                {
                    entry.AbsoluteExpirationRelativeToNow = _cacheTimeToLive;

                    // The uncached reader is queried with the resolved web URL, not the original
                    // path.
                    return _uncachedWebPropertiesReader.GetPropertiesAsync(webUrl);
                }
            ).ConfigureAwait(false);
        }
    }
}
