/*
 * Resolves URL information for the case solution. The site URL comes from the context provider,
 * and the case folder is located under the site's library using the balance structure. When a case
 * folder is found, the location list is queried for the item whose CaseNo equals the folder name.
 * The result is cached by the folder URL, both in TaskCache and in the global URL information
 * cache. When no case folder is found, the URL gets plain solution-level information.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Migrator.SharePoint.Common.Tools;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.Item;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Implementations;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteSettings;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.FolderList.BalanceStructure;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.FolderList.Case
{
    internal class CytefenCaseSolution : CytefenFolderSolution
    {
        /// <summary>
        /// CAML equality filter on the CaseNo text field. The {0} placeholder receives the
        /// XML-escaped case number.
        /// </summary>
        private const string CamlCaseNoItemFilterTemplate = "<Eq><FieldRef Name=\"CaseNo\" /><Value Type=\"Text\">{0}</Value></Eq>";

        public CytefenCaseSolution(CytefenHttpClientProvider clientProvider, string title, string siteUrl, string webUrl, string locationListUrl, 
                                BalanceFolderStructure folderStructure, string libraryName, ILogger cytefenLogger = null)
            : base(clientProvider, CytefenSolutionType.Case, title, siteUrl, webUrl, locationListUrl,
                 folderStructure, libraryName, cytefenLogger)
        {
        }

        public override async Task<UrlInformation.CytefenUrlInformation> GetUrlInformationAsync(string url)
        {
            var contextInformation = await ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(ClientProvider)
                                                                     .GetContextInformationAsync(url).ConfigureAwait(false);

            // The library is looked up under the site collection URL, not the web URL.
            var caseFolder = GetCaseFolderByFolderStructure(url, contextInformation.SiteFullUrl);

            if (caseFolder != null)
            {
                return await GetUrlInformationByCaseFolderAsync(url, caseFolder).ConfigureAwait(false);
            }

            // No case folder was found, for example because the structure is Name or the URL does
            // not reach the case level. The result carries no title or item id.
            return await CreateUrlInformationBySolutionInformationAsync(url);
        }

        internal async Task<UrlInformation.CytefenUrlInformation> GetUrlInformationByCaseFolderAsync(string url, BalanceFolderInformation caseFolder)
        {
            // Every URL under the same case folder maps to one key. The information built for the
            // first such URL is therefore returned for later ones until the entry expires.
            var cacheKey = UrlNormalization.NormalizeAbsoluteUrlForKeyUsage(caseFolder.Url);

            return await TaskCache.GetOrAddAsync(cacheKey, async ce =>
            {
                // Setting the expiration inside the factory applies it to the entry this call
                // creates.
                ce.AbsoluteExpirationRelativeToNow = TaskCacheTimeToLive;

                var caseItemInformation = await QueryCaseListForInformationAsync(LocationListUrl, caseFolder.Name).ConfigureAwait(false);

                // If no item matches, title and id stay null, but the case number is still set
                // from the folder name.
                var listItemTitle = caseItemInformation?.Title;
                var listItemId = caseItemInformation?.Id;

                var urlInformation = (await CreateUrlInformationBuilderForSolutionAsync(url).ConfigureAwait(false))
                                                         .WithTitle(listItemTitle)
                                                         .WithLocationListItemId(listItemId)
                                                         .WithCaseNo(caseFolder.Name)
                                                         .Build();

                // Also stored in the global cache under the normalized folder key, with an
                // absolute expiry of GlobalCacheTimeToLive from now.
                CytefenUrlInformationCache.GetOrCreate(ClientProvider).Add(cacheKey, urlInformation, DateTime.UtcNow.Add(GlobalCacheTimeToLive));

                return urlInformation;
            }).ConfigureAwait(false);
        }

        [ItemCanBeNull]
        private async Task<ItemInformation> QueryCaseListForInformationAsync(string listUrl, string caseNo)
        {
            var itemOperationProvider = ItemOperationProvider.GetOrCreateItemInformationProvidersForAzureContextProvider(ClientProvider);

            // SecurityElement.Escape turns XML-special characters into entities; for example,
            // "A&B" becomes "A&amp;B". The case number therefore cannot break the parse that
            // follows.
            var viewFieldsTemplate = string.Format(CamlCaseNoItemFilterTemplate, SecurityElement.Escape(caseNo));

            var filter = XElement.Parse(viewFieldsTemplate);

            var cytefenItemInformation = await itemOperationProvider.GetItemsInList(listUrl, filter, CytefenLogger).ConfigureAwait(false);

            // Only the first match is used. The result is null when the list has no item with that
            // case number.
            return cytefenItemInformation.FirstOrDefault();
        }

        [CanBeNull]
        private BalanceFolderInformation GetCaseFolderByFolderStructure(string url, string siteUrl)
        {
            // Returns null before the resolver is called, because the resolver throws for Name.
            if (FolderStructure == BalanceFolderStructure.Name)
            {
                return null;
            }

            // Plain concatenation; a LibraryName that is null or empty yields a URL ending in "/".
            var libraryUrl = $"{siteUrl}/{LibraryName}";

            return FolderByBalanceStructureResolver.GetFolderInformationByStructure(FolderStructure, libraryUrl, url);
        }
    }
}
