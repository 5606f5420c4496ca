/*
 * Resolves the site list solution a URL belongs to, identified by a site list web URL and list
 * name stored in the web's or site collection's property bag. EvaluateSolutionRulesAsync decides
 * whether this resolver applies; GetInformationAsync builds the location list path from the
 * property bags, serves the solution from the global site list solution cache when present, and
 * otherwise builds it through TaskCache. Each resolution also records a relation from the site
 * collection URL to the list path, which CytefenSiteListCachedSolutionResolver later reads to
 * answer without remote calls.
 */
using System;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Implementations;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Rules;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Web;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.SiteList;
using Cytefen.Restful.Shenanigans.Information.Web;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Primitives;
using Microsoft.VisualStudio.Threading;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteListSolution
{
    internal class CytefenSiteListSolutionResolver : BaseSolutionResolver
    {
        [NotNull]
        protected readonly CytefenHttpClientProvider ClientProvider;

        [NotNull]
        protected readonly CytefenWebPropertyProvider CytefenWebPropertyProvider;

        [NotNull]
        protected readonly ILogger CytefenLogger;

        [NotNull]
        protected readonly ContextInformationProvider ContextInformationProvider;

        /// <summary>
        /// Relations between a site collection and its location list expire seven days after each
        /// write.
        /// </summary>
        protected static readonly TimeSpan GlobalRelationCacheTimeToLive = TimeSpan.FromDays(7);

        public CytefenSiteListSolutionResolver([NotNull] CytefenHttpClientProvider clientProvider, ILogger cytefenLogger = default)
        {
            CytefenLogger = cytefenLogger ?? LoggingTools.NullLoggerInstance;
            ClientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
            CytefenWebPropertyProvider = new CytefenWebPropertyProvider(clientProvider, CytefenLogger);
            // Obtained once here and used by the methods below for every context lookup.
            ContextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(clientProvider);
        }

        internal override async Task<bool> EvaluateSolutionRulesAsync(string url)
        {
            // Applies when either the web or the site collection bag for the URL holds both a site
            // list web URL and a site list name; under OrRule both bags are read even when the
            // first already matches.
            var siteListReferenceRule = new OrRule(new RuleWebPropertyBagHasSiteListReference(ClientProvider, url, CytefenLogger),
                new RuleSitePropertyBagHasSiteListReference(ClientProvider, url, CytefenLogger));
            return await RuleEvaluator.EvaluateRulesAsync(siteListReferenceRule).ConfigureAwait(false);
        }

        protected async Task<string> GetLocationListRelativeUrlByWebOrSitePropertyBagAsync(string url)
        {
            var contextInformation = await ContextInformationProvider.GetContextInformationAsync(url).ConfigureAwait(false);
            var cytefenWebPropertiesOfWeb = await CytefenWebPropertyProvider.GetCytefenWebPropertiesAsync(contextInformation.WebFullUrl).ConfigureAwait(false);
            var siteListRelativeUrl = cytefenWebPropertiesOfWeb.SiteListRelativeWebUrl;
            var siteListName = cytefenWebPropertiesOfWeb.SiteListName;
            // The web's values are kept only when both are non-blank; otherwise both are replaced
            // by the values read at the site collection's full URL, so a pair never mixes web and
            // site values.
            if (string.IsNullOrWhiteSpace(siteListRelativeUrl) || string.IsNullOrWhiteSpace(siteListName))
            {
                var cytefenWebPropertiesOfSite = await CytefenWebPropertyProvider.GetCytefenWebPropertiesAsync(contextInformation.SiteFullUrl).ConfigureAwait(false);
                siteListRelativeUrl = cytefenWebPropertiesOfSite.SiteListRelativeWebUrl;
                siteListName = cytefenWebPropertiesOfSite.SiteListName;
            }
            // There is no further fallback: if the site bag also lacks them, the nulls interpolate
            // as empty text and the result is "/lists/". Example: SiteListRelativeWebUrl
            // "/sites/a/data" and SiteListName "Locations" give "/sites/a/data/lists/Locations".
            var locationListRelativeUrl = $"{siteListRelativeUrl}/lists/{siteListName}";
            return locationListRelativeUrl;
        }

        internal override async Task<CytefenSolution> GetInformationAsync(string url)
        {
            var locationListRelativeUrl = await GetLocationListRelativeUrlByWebOrSitePropertyBagAsync(url).ConfigureAwait(false);
            var listUrl = locationListRelativeUrl;

            // The site collection URL from this context becomes the key of the relation recorded
            // below.
            var contextInformation = await ContextInformationProvider.GetContextInformationAsync(url).ConfigureAwait(false);
            
            // A cached solution is returned at once, but the relation is still added again with an
            // expiry seven days from now.
            if (CytefenSiteListSolutionCache.GetOrCreate(ClientProvider).TryGetValue(listUrl, out CytefenSiteListSolution solution))
            {
                AddOrUpdateRelationCache(contextInformation.SiteFullUrl, listUrl);
                return solution;
            }
            
#pragma warning disable VSTHRD003
                // On a miss, the factory runs through TaskCache keyed by the list path; it limits
                // its own entry to TaskCacheTimeToLive, builds the solution remotely, stores it in
                // the global solution cache for GlobalCacheTimeToLive and records the relation, so
                // later calls for the same list take the cached branch above.
                return await TaskCache.GetOrAddAsync(listUrl, async ce =>
                {
                    ce.AbsoluteExpirationRelativeToNow = TaskCacheTimeToLive;
                    var siteListSolution = await GetSiteListSolutionInformationAsync(listUrl).ConfigureAwait(false);

                    CytefenSiteListSolutionCache.GetOrCreate(ClientProvider)
                        .Add(listUrl, siteListSolution, DateTime.UtcNow.Add(GlobalCacheTimeToLive));

                    AddOrUpdateRelationCache(contextInformation.SiteFullUrl, listUrl);

                    return siteListSolution;
                }).ConfigureAwait(false);
#pragma warning disable VSTHRD003
        }

        /// <summary>
        /// Stores a new relation built from listUrl under the site collection URL, expiring
        /// GlobalRelationCacheTimeToLive from now.
        /// </summary>
        protected void AddOrUpdateRelationCache(string siteCollectionUrl, string listUrl)
        {
            var solutionRelationCache = CytefenSolutionRelationCache.GetOrCreate(ClientProvider);
            var solutionRelation = new CytefenSolutionRelation(listUrl);
            solutionRelationCache.Add(siteCollectionUrl, solutionRelation, DateTime.UtcNow.Add(GlobalRelationCacheTimeToLive));
        }

        /// <summary>
        /// Resolves the list path's own web, reads that web's SiteListRelativeWebUrl, fetches the
        /// web at that URL for its title and server-relative URL, and reads that web's bag to pick
        /// the solution type, falling back to Other when the module is blank or unknown.
        /// </summary>
        private async Task<CytefenSiteListSolution> GetSiteListSolutionInformationAsync(string listUrl)
        {
            var contextInformation = await ContextInformationProvider.GetContextInformationAsync(listUrl).ConfigureAwait(false);
            
            var webOperationProvider = WebOperationProvider.GetOrCreateWebInformationProviderForAzureContextProvider(ClientProvider);
            // Despite its name, this variable holds the whole property set of the list path's web;
            // only its SiteListRelativeWebUrl is used.
            var siteListRelativeUrl = await CytefenWebPropertyProvider.GetCytefenWebPropertiesAsync(contextInformation.WebFullUrl).ConfigureAwait(false);
            var siteListWebInformation = await webOperationProvider.GetWebInformationAsync(siteListRelativeUrl.SiteListRelativeWebUrl).ConfigureAwait(false);

            var cytefenWebProperties = await CytefenWebPropertyProvider.GetCytefenWebPropertiesAsync(siteListWebInformation.ServerRelativeUrl).ConfigureAwait(false);
            var solutionType = GetSolutionType(cytefenWebProperties, CytefenSolutionType.Other);

            // Site and web URLs come from the context of the list path, not of the URL first
            // passed to GetInformationAsync.
            var siteListSolution = SiteListSolutionFactory.Create(
                ClientProvider,
                solutionType,
                siteListWebInformation.Title,
                contextInformation.SiteFullUrl,
                contextInformation.WebFullUrl,
                listUrl,
                CytefenLogger);

            return siteListSolution;
        }

        /// <summary>
        /// Same mapping as RuleWebPropertyBagContainsSolutionType.GetSolutionType: the module
        /// name's entry in CytefenSolutionNames.Names, or defaultValue when the name is blank or
        /// absent.
        /// </summary>
        private static CytefenSolutionType GetSolutionType(CytefenWebProperties cytefenWebProperties, CytefenSolutionType defaultValue)
        {
            if (!string.IsNullOrWhiteSpace(cytefenWebProperties.CytefenModule) &&
                CytefenSolutionNames.Names.ContainsKey(cytefenWebProperties.CytefenModule)) return CytefenSolutionNames.Names[cytefenWebProperties.CytefenModule];

            return defaultValue;
        }
    }
}
