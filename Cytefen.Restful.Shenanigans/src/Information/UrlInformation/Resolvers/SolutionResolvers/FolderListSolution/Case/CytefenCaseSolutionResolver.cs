/*
 * Resolves a URL to a case solution, which is a folder list solution of type CustomCase whose list
 * sits under a fixed list name in a case web. A URL is accepted when either of two property bag
 * rules holds. Resolution reads the case web's relative URL from the web's properties, falling
 * back to the site's, and uses the resulting list URL as the key in the site list solution cache.
 * On a miss the solution is built under a task cache entry and stored with the global lifetime;
 * either way the site is then linked to the list in the relation cache.
 */
using System;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Implementations;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Rules;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteListSolution;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteSettings;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Web;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.FolderList;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.SiteList;
using Cytefen.Restful.Shenanigans.Information.Web;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.FolderListSolution.Case
{
    internal class CytefenCaseSolutionResolver : CytefenSiteListSolutionResolver
    {
        /// <summary>
        /// Appended after "/lists/" to the case web URL to form the list URL that keys the caches.
        /// </summary>
        private const string CaseListName = "caselist";

        [NotNull]
        private readonly ISiteSettingsProvider _siteSettingsProvider;

        public CytefenCaseSolutionResolver(CytefenHttpClientProvider clientProvider, ILogger? cytefenLogger = null,
                                        ISiteSettingsProvider? siteSettingsProvider = null)
            : base(clientProvider, cytefenLogger)
        {
            // When no provider is passed in, settings are read from a file through
            // CytefenCaseSettingsByFileProvider, using the base class's logger.
            _siteSettingsProvider = siteSettingsProvider ?? new CytefenCaseSettingsByFileProvider(clientProvider, CytefenLogger);
        }

        internal override async Task<bool> EvaluateSolutionRulesAsync(string url)
        {
            // The URL qualifies when either the web rule or the site rule holds; both are built
            // for the same URL.
            return await RuleEvaluator.EvaluateRulesAsync(new OrRule(new RuleWebPropertyBagHasCaseListReference(ClientProvider, url, CytefenLogger),
                                                                     new RuleSitePropertyBagHasCaseListReference(ClientProvider, url, CytefenLogger)))
                                      .ConfigureAwait(false);
        }

        private async Task<string> GetCaseLocationListRelativeUrlByWebOrSitePropertyBagAsync(string url)
        {
            var contextInformation = await ContextInformationProvider.GetContextInformationAsync(url).ConfigureAwait(false);

            string? caseWebRelativeUrl = (await CytefenWebPropertyProvider.GetCytefenWebPropertiesAsync(contextInformation.WebFullUrl)
                                                                       .ConfigureAwait(false)).CaseRelativeWebUrl;

            // A blank or missing web value falls back to the site's value. With "/sites/hr/cases"
            // the result is "/sites/hr/cases/lists/caselist"; when both values are blank it is
            // just "/lists/caselist".
            if (string.IsNullOrWhiteSpace(caseWebRelativeUrl))
            {
                caseWebRelativeUrl = (await CytefenWebPropertyProvider.GetCytefenWebPropertiesAsync(contextInformation.SiteFullUrl)
                                                                   .ConfigureAwait(false)).CaseRelativeWebUrl;
            }

            return $"{caseWebRelativeUrl}/lists/{CaseListName}";
        }

        internal override async Task<CytefenSolution?> GetInformationAsync(string url)
        {
            var contextInformation = await ContextInformationProvider.GetContextInformationAsync(url).ConfigureAwait(false);

            string listUrl = await GetCaseLocationListRelativeUrlByWebOrSitePropertyBagAsync(url);

            var cytefenCytefenFolderSolutionCache = CytefenSiteListSolutionCache.GetOrCreate(ClientProvider);

            // A hit still records the relation, so the current site is linked to the list even
            // when the solution came from an import or from another site.
            if (cytefenCytefenFolderSolutionCache.TryGetValue(listUrl, out var cachedSolution))
            {
                AddOrUpdateRelationCache(contextInformation.SiteFullUrl, listUrl);

                return cachedSolution;
            }

            // The factory runs under the list URL key with an entry that lives for
            // TaskCacheTimeToLive, while the built solution is kept in the site list cache until
            // GlobalCacheTimeToLive after the current UTC time.
            return await TaskCache.GetOrAddAsync(listUrl,
                                                 async ce =>
                                                 {
                                                     ce.AbsoluteExpirationRelativeToNow = TaskCacheTimeToLive;

                                                     var caseSolution = await GetCaseSolutionInformationAsync(listUrl).ConfigureAwait(false);

                                                     cytefenCytefenFolderSolutionCache.Add(listUrl, caseSolution,
                                                                                     DateTime.UtcNow.Add(GlobalCacheTimeToLive));

                                                     AddOrUpdateRelationCache(contextInformation.SiteFullUrl, listUrl);

                                                     return caseSolution;
                                                 })
                             .ConfigureAwait(false);
        }

        private async Task<CytefenFolderSolution?> GetCaseSolutionInformationAsync(string listUrl)
        {
            // The solution's site and web URLs come from the list URL's context, while its title
            // and the settings location come from the case web named by the web's
            // CaseRelativeWebUrl property.
            var contextInformation = await ContextInformationProvider.GetContextInformationAsync(listUrl).ConfigureAwait(false);

            var webOperationProvider = WebOperationProvider.GetOrCreateWebInformationProviderForAzureContextProvider(ClientProvider);
            var cytefenWebProperties = await CytefenWebPropertyProvider.GetCytefenWebPropertiesAsync(contextInformation.WebFullUrl).ConfigureAwait(false);

            // Unlike the list URL builder above, this reads CaseRelativeWebUrl only from the web's
            // properties, with no fallback to the site.
            var siteListWebInformation = await webOperationProvider.GetWebInformationAsync(cytefenWebProperties.CaseRelativeWebUrl).ConfigureAwait(false);

            // Without a settings file the provider returns null; the solution then gets the Name
            // structure and no library, as for a file that sets neither.
            var siteSettings = await _siteSettingsProvider.GetSiteSettingsAsync(siteListWebInformation.ServerRelativeUrl).ConfigureAwait(false);

            return FolderListSolutionFactory.Create(ClientProvider, CytefenSolutionType.CustomCase, siteListWebInformation.Title, contextInformation.SiteFullUrl,
                                                    contextInformation.WebFullUrl, listUrl, siteSettings?.FolderStructure ?? BalanceFolderStructure.Name, siteSettings?.DocumentLibraryName, CytefenLogger);
        }
    }
}
