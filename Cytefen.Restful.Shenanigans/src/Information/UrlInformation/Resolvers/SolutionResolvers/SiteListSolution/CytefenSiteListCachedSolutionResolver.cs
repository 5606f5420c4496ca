/*
 * Resolves a site list solution for a URL from in-memory caches alone, and hands the URL to the
 * next resolver in the chain when the caches hold nothing. It first takes a relation for the URL
 * from the relation cache to get a location list URL, then looks that list URL up in the site list
 * solution cache; CytefenSiteListSolutionResolver fills both caches. No remote call is made on
 * this path.
 */
using System;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Implementations;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.SiteList;
using Cytefen.Restful.Shenanigans.Tools;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteListSolution
{
    internal class CytefenSiteListCachedSolutionResolver: ISolutionInformationResolver
    {
        [NotNull]
        protected readonly CytefenHttpClientProvider ClientProvider;

        [NotNull]
        private readonly ILogger _cytefenLogger;

        [CanBeNull]
        private ISolutionInformationResolver? _next;

        public CytefenSiteListCachedSolutionResolver([NotNull] CytefenHttpClientProvider clientProvider, ILogger cytefenLogger = default)
        {
            _cytefenLogger = cytefenLogger ?? LoggingTools.NullLoggerInstance;
            ClientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
        }

        public async Task<CytefenSolution> GetSolutionInformationAsync(string url)
        {
            var solution = await TryGetSolutionInformationByCacheAsync(url).ConfigureAwait(false);
            if (solution != null) return solution;

            // With no cache hit and no next resolver, the result is null.
            if(_next != null) return await _next.GetSolutionInformationAsync(url).ConfigureAwait(false);
            
            return default;
        }

        /// <summary>
        /// Stores the next link and returns it, so calls can be chained as
        /// first.NextResolver(second).NextResolver(third).
        /// </summary>
        public ISolutionInformationResolver NextResolver(ISolutionInformationResolver next)
        {
            return _next = next;
        }
        
        /// <summary>
        /// Completes synchronously; the Task only fits the asynchronous signature, and a URL with
        /// no relation yields a completed task holding null.
        /// </summary>
        public Task<CytefenSolution> TryGetSolutionInformationByCacheAsync(string url)
        {
            var listUrl = GetListUrFromRelationCache(url);
            if (listUrl == null) return Task.FromResult<CytefenSolution>(default);
            return Task.FromResult(GetSolutionInformationByListUrl(listUrl));
        }

        [CanBeNull]
        private string? GetListUrFromRelationCache(string url)
        {
            // Relations are stored under site collection URLs by
            // CytefenSiteListSolutionResolver.AddOrUpdateRelationCache, while this lookup is given
            // the URL being resolved.
            var solutionRelation = CytefenSolutionRelationCache.GetOrCreate(ClientProvider).TryGetClosestByUrlKey(url);
            return solutionRelation?.LocationListUrl;
        }

        [CanBeNull]
        protected virtual CytefenSolution? GetSolutionInformationByListUrl(string listUrl)
        {
            if (
                !CytefenSiteListSolutionCache.GetOrCreate(ClientProvider).TryGetValue(listUrl, out CytefenSiteListSolution solution))
                return default;
            return solution;
        }
    }
}
