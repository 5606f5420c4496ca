/*
 * Resolves the contact solution for a url whose web or site property bag points to a site list and
 * names the Contact solution type. GetInformationAsync finds the location list url from the
 * property bags. It returns a solution from the shared site list solution cache when one is there;
 * otherwise it builds one through the task cache keyed by that list url and stores it in the
 * shared cache too. Building follows the list's web to the referenced site list web, whose title
 * and settings shape the folder solution made by FolderListSolutionFactory.
 */
using System;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Rules;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteListSolution;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteSettings;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.FolderList;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.SiteList;
using Cytefen.Restful.Shenanigans.Information.Web;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.FolderListSolution.Contact
{
    internal class CytefenContactSolutionResolver : CytefenSiteListSolutionResolver
    {
        [NotNull]
        private readonly ISiteSettingsProvider _siteSettingsProvider;

        public CytefenContactSolutionResolver(CytefenHttpClientProvider clientProvider, ILogger cytefenLogger = null, ISiteSettingsProvider siteSettingsProvider = null) : base(clientProvider, cytefenLogger)
        {
            // With no provider passed in, settings are read from the site settings file; a caller
            // can inject another ISiteSettingsProvider instead.
            _siteSettingsProvider = siteSettingsProvider ?? new CytefenContactSettingsByFileProvider(clientProvider, CytefenLogger);
        }

        internal override async Task<bool> EvaluateSolutionRulesAsync(string url)
        {
            // Passes when either the web property bag or the site property bag holds both a site
            // list reference and the Contact solution type. Both parts of a pair must come from
            // the same bag; a reference in one bag and the type in the other does not match.
            var result = await RuleEvaluator.EvaluateRulesAsync(
                    new OrRule(
                        new AndRule(
                            new RuleWebPropertyBagHasSiteListReference(ClientProvider, url, CytefenLogger),
                            new RuleWebPropertyBagContainsSolutionType(ClientProvider, url, CytefenSolutionType.Contact, CytefenLogger)
                        ),
                        new AndRule(
                            new RuleSitePropertyBagHasSiteListReference(ClientProvider, url, CytefenLogger),
                            new RuleSitePropertyBagContainsSolutionType(ClientProvider, url, CytefenSolutionType.Contact, CytefenLogger)
                        )
                    )
                ).ConfigureAwait(false);
            return result;
        }

        internal override async Task<CytefenSolution> GetInformationAsync(string url)
        {
            // The context information supplies the site full url used as the key for the relation
            // cache below.
            var siteListInformation = await ContextInformationProvider.GetContextInformationAsync(url).ConfigureAwait(false);
            var contextInformation = siteListInformation;
            var locationListRelativeUrl = await GetLocationListRelativeUrlByWebOrSitePropertyBagAsync(url);
            var listUrl = locationListRelativeUrl;
            // The shared cache is keyed by list url, so every site pointing at the same list
            // reuses one solution.
            var cytefenCytefenFolderSolutionCache = Caching.Implementations.CytefenSiteListSolutionCache.GetOrCreate(ClientProvider);
            if (cytefenCytefenFolderSolutionCache.TryGetValue(listUrl, out CytefenSiteListSolution? cytefenContactSolution))
            {
                // The relation between this site and the list is also recorded on a cache hit, so
                // it is kept whichever path returns the solution.
                AddOrUpdateRelationCache(contextInformation.SiteFullUrl, listUrl);
                return cytefenContactSolution;
            }

            // The task cache entry expires after TaskCacheTimeToLive. The copy added to the shared
            // cache lives for GlobalCacheTimeToLive, counted from the current UTC time.
            return await TaskCache.GetOrAddAsync(listUrl, async ce =>
            {
                ce.AbsoluteExpirationRelativeToNow = TaskCacheTimeToLive;
                var solution = await GetContactSolutionInformationAsync(listUrl).ConfigureAwait(false);
                cytefenCytefenFolderSolutionCache.Add(listUrl, solution, DateTime.UtcNow.Add(GlobalCacheTimeToLive));

                AddOrUpdateRelationCache(contextInformation.SiteFullUrl, listUrl);
                return solution;
            }).ConfigureAwait(false);
        }

        /// <param name="listUrl">The url to the list from which to get the solution from.</param>
        private async Task<CytefenFolderSolution> GetContactSolutionInformationAsync(string listUrl)
        {
            // Context information for the list itself gives the site and web urls passed to the
            // solution.
            var listContextInformation = await ContextInformationProvider.GetContextInformationAsync(listUrl).ConfigureAwait(false);

            var webOperationProvider = WebOperationProvider.GetOrCreateWebInformationProviderForAzureContextProvider(ClientProvider);

            // The list's web property bag names the site list web, which is where the title and
            // settings come from.
            var siteWebProperties = await CytefenWebPropertyProvider.GetCytefenWebPropertiesAsync(listContextInformation.WebFullUrl).ConfigureAwait(false);
            var siteListWebInformation = await webOperationProvider.GetWebInformationAsync(siteWebProperties.SiteListRelativeWebUrl).ConfigureAwait(false);

            // Settings are looked up by the site list web's server-relative url, so all lists
            // referencing the same site list web share one entry in the settings provider's cache.
            var configuration = await _siteSettingsProvider.GetSiteSettingsAsync(siteListWebInformation.ServerRelativeUrl).ConfigureAwait(false);

            // Without a settings file the provider returns null; the solution then gets the Name
            // structure and no library, as for a file that sets neither.
            return FolderListSolutionFactory.Create(ClientProvider, CytefenSolutionType.Contact, siteListWebInformation.Title, listContextInformation.SiteFullUrl, listContextInformation.WebFullUrl, listUrl, configuration?.FolderStructure ?? BalanceFolderStructure.Name, configuration?.DocumentLibraryName, CytefenLogger);
        }
    }
}
