/*
 * Builds a generic solution for any url from the site's context and web information. Results are
 * cached twice: in the base task cache under the requested url, and in the global generic solution
 * cache under the site full url. That global cache, obtained with the same client provider, is the
 * one CytefenGenericCachedSolutionResolver reads.
 */
using System;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions;
using Cytefen.Restful.Shenanigans.Information.Web;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.GenericSolution
{
    internal class CytefenGenericSolutionResolver : BaseSolutionResolver
    {
        [NotNull]
        private readonly CytefenHttpClientProvider _clientProvider;
        [NotNull]
        private readonly ILogger _cytefenLogger;
        [NotNull]
        private readonly ContextInformationProvider _contextInformationProvider;
        /// <summary>
        /// 24 * 60 hours is 1440 hours, or 60 days, for entries in the global generic cache.
        /// </summary>
        private new static readonly TimeSpan GenericCacheTimeToLive = TimeSpan.FromHours(24 * 60);

        public CytefenGenericSolutionResolver(CytefenHttpClientProvider clientProvider, ILogger? cytefenLogger = null)
        {
            _cytefenLogger = cytefenLogger ?? LoggingTools.NullLoggerInstance;
            _clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
            _contextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(clientProvider);
        }

        internal override Task<bool> EvaluateSolutionRulesAsync(string url)
        {
            // No rules apply; this resolver accepts every url.
            return Task.FromResult(true);
        }

        internal override async Task<CytefenSolution> GetInformationAsync(string url)
        {
            // Keyed by the requested url, so two urls on the same site each build their own entry
            // here, while both are added under the same site full url in the global cache.
            return await TaskCache.GetOrAddAsync(url, 
                async ce=>
                    {
                        ce.AbsoluteExpirationRelativeToNow = TaskCacheTimeToLive;
                        var contextInformation = await _contextInformationProvider.GetContextInformationAsync(url).ConfigureAwait(false);
                        var webInformationProvider = WebOperationProvider.GetOrCreateWebInformationProviderForAzureContextProvider(_clientProvider);
                        // Web information is fetched for the site root, not for the url's own web,
                        // so the title is the site's title.
                        var webInformation = await webInformationProvider.GetWebInformationAsync(contextInformation.SiteFullUrl).ConfigureAwait(false);

                        // The site full url is passed for both the site url and the web url.
                        CytefenGenericSolution result = new CytefenGenericSolution(_clientProvider, webInformation.Title, contextInformation.SiteFullUrl, contextInformation.SiteFullUrl, _cytefenLogger);
                        Caching.Implementations.CytefenGenericSolutionCache.GetOrCreate(_clientProvider).Add(contextInformation.SiteFullUrl, result, DateTime.UtcNow.Add(GenericCacheTimeToLive));
                        return result;
                    }).ConfigureAwait(false);
        }
    }
}
