/*
 * Resolves URL information for callers and manages the cache behind it. GetUrlInformationAsync
 * trims the URL and tries the shared per-client-provider URL information cache. On a miss it finds
 * the solution through AllSolutionsResolver and lets that solution build the information, which
 * fills the cache for the generic and document-center solutions. Providers are themselves cached
 * per client provider for a day, and this class can also remove, export and import cache entries.
 */
using System;
using System.Threading.Tasks;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Implementations;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.UrlInformation;
using Cytefen.Restful.Shenanigans.Information.Web;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;
using Cytefen.SharePoint.Abstractions.Services.CytefenUrlInformation;
using Cytefen.Logging;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation
{
    public class UrlInformationProvider : ICytefenUrlInformationProvider
    {
        /// <summary>
        /// Static, so providers are shared process-wide. The key is the client provider object
        /// itself.
        /// </summary>
        [NotNull]
        private static readonly IAppCache PerAzureContextProviderListInformationCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromDays(1);

        [NotNull]
        public static UrlInformationProvider GetOrCreateFolderInformationProviderForAzureContextProvider(
            CytefenHttpClientProvider contextProvider,
            ILogger? cytefenLogger = null)
        {
            if (contextProvider == null) throw new ArgumentNullException(nameof(contextProvider));
            // The logger matters only when the entry is created. A later call with a different
            // logger within the day gets the existing provider and its original logger.
            var entry = PerAzureContextProviderListInformationCache.GetOrAdd(contextProvider, ce =>
            {
                ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                return new UrlInformationProvider(contextProvider, cytefenLogger);
            });
            return entry ?? throw new InvalidOperationException();
        }

        [NotNull]
        private readonly CytefenHttpClientProvider _clientProvider;

        [CanBeNull]
        private readonly ILogger _cytefenLogger;

        [NotNull]
        private readonly AllSolutionsResolver _solutionResolver;

        public UrlInformationProvider(CytefenHttpClientProvider clientProvider, ILogger? cytefenLogger = null)
        {
            this._clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
            this._cytefenLogger = cytefenLogger;
            // The field keeps the caller's possibly null logger, while the resolver always
            // receives a logger, falling back to the null logger instance.
            cytefenLogger = cytefenLogger ?? LoggingTools.NullLoggerInstance;
            this._solutionResolver = new AllSolutionsResolver(clientProvider, cytefenLogger);
        }

        public async Task<ICytefenUrlInformationResult> GetUrlInformationAsync(string url)
        {
            // Blank input throws before the try block, so it is the one failure not turned into a
            // result object.
            if (string.IsNullOrWhiteSpace(url))
                throw new ArgumentNullException(nameof(url));

            try
            {
                // On a cache hit the result's UrlToResolve is this trimmed URL. The miss path
                // below reports the caller's original url.
                var lookupUrl = RestfulUrlTools.TrimQueryStringAndPagePartOfUrl(url);

                var cacheResult = await this.TryResolveByCacheAsync(lookupUrl);

                if (cacheResult != null)
                    return cacheResult;

                var solutionInformation = await this.GetSolutionInformationInternalAsync(lookupUrl).ConfigureAwait(false);

                // The generic and document-center solutions add their result to the shared cache.
                // The next call for a URL in the same web or list can then be answered by
                // TryResolveByCacheAsync.
                var urlInformation = await solutionInformation.GetUrlInformationAsync(lookupUrl).ConfigureAwait(false);

                return new CytefenUrlInformationResult(url, solutionInformation, urlInformation);
            }
            catch (Exception e)
            {
                // Any failure, including the SolutionResolveException raised for a missing
                // solution, is returned inside the result rather than thrown.
                return new CytefenUrlInformationResult(url, e);
            }
        }

        internal async Task<CytefenUrlInformationResult> TryResolveByCacheAsync(string url)
        {
            var urlInformation = this.GetClosestUrlInformationMatchFromCache(url);

            if (urlInformation == null)
                return null;

            // The solution is still resolved on a cache hit, so a hit costs one resolver call. A
            // null solution here does not fail; it is stored as null while ResolveResult stays
            // true.
            var solutionInformation = await this._solutionResolver.GetCytefenSolutionAsync(url);

            return new CytefenUrlInformationResult(url, solutionInformation, urlInformation);
        }

        internal CytefenUrlInformation GetClosestUrlInformationMatchFromCache(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                throw new ArgumentNullException(nameof(url));

            var urlInfoCache = CytefenUrlInformationCache.GetOrCreate(this._clientProvider);

            if (urlInfoCache.TryGetClosestByUrlKey(url) is { } info)
                return info;

            return null;
        }

        public async Task<ICytefenSolution> GetSolutionInformationAsync(string url) =>
            await this.GetSolutionInformationInternalAsync(url);

        [NotNull]
        [ItemNotNull]
        [Pure]
        internal async Task<CytefenSolution> GetSolutionInformationInternalAsync([NotNull] string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                throw new ArgumentNullException(nameof(url));

            var solution = await this._solutionResolver.GetCytefenSolutionAsync(url).ConfigureAwait(false);

            // A null from the resolver becomes an exception that names the URL, and
            // GetUrlInformationAsync catches it and returns it in the result.
            if (solution == null)
                throw new SolutionResolveException("Unable to find solution information. Ensure the url is unescaped.", url);

            return solution;
        }

        /// <summary>
        /// Acts on the same per-client-provider cache that the lookups read and the solutions fill.
        /// </summary>
        public bool RemoveUrlInformationFromCache(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                throw new ArgumentNullException(nameof(url));

            return CytefenUrlInformationCache.GetOrCreate(this._clientProvider).TryRemoveCacheEntryByClosestMatch(url);
        }

        /// <summary>
        /// Passes this provider's client provider so the import targets that provider's cache. The
        /// logger passed on may be null.
        /// </summary>
        public void ImportCacheData(CytefenUrlInformationData data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            CytefenUrlInformationDataImportExport.Import(data, this._clientProvider, this._cytefenLogger);
        }

        public CytefenUrlInformationData ExportCacheData()
        {
            return CytefenUrlInformationDataImportExport.Export(this._clientProvider);
        }
    }
}
