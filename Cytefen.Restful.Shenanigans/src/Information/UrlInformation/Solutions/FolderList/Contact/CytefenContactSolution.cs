/*
 * Resolves URL information for the contact solution. A URL inside a subsite is handled exactly as
 * the site-list solution handles it. Otherwise, a URL under the site's library is mapped to its
 * contact folder through the balance structure. That folder's list item id is read from the
 * folder's metadata and confirmed against the location list. The result is cached by folder URL,
 * as in the case solution. Any other URL gets plain solution-level information.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Migrator.SharePoint.Common.Tools;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.Folder;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Implementations;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteSettings;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.FolderList.BalanceStructure;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.FolderList.Case;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.FolderList.Contact
{
    internal class CytefenContactSolution : CytefenFolderSolution
    {
        /// <summary>
        /// Folder metadata field that holds the id of the contact's item in the location list.
        /// </summary>
        private const string CytefenListItemIdFieldName = "CytefenListItemId";

        public CytefenContactSolution(CytefenHttpClientProvider clientProvider, string title, string siteUrl, string webUrl, string locationListUrl, 
                                   BalanceFolderStructure folderStructure, string libraryName, ILogger cytefenLogger = null) 
            : base(clientProvider, CytefenSolutionType.Contact, title, siteUrl, webUrl, locationListUrl, folderStructure, libraryName, cytefenLogger)
        {
        }

        /// <summary>
        /// The subsite check runs first, so a subsite URL never reaches the folder logic, even when
        /// it lies under a matching library path.
        /// </summary>
        public override async Task<UrlInformation.CytefenUrlInformation> GetUrlInformationAsync(string url)
        {
            if (await IsSubSiteTypeLocationAsync(url))
            {
                // CytefenFolderSolution does not override this method, so this runs the site-list
                // solution's web-based resolution.
                return await base.GetUrlInformationAsync(url).ConfigureAwait(false);
            }

            var contactFolder = await GetContactFolderAsync(url);

            if (contactFolder != null)
            {
                return await GetUrlInformationByFolderSolutionAsync(url, contactFolder).ConfigureAwait(false);
            }

            // Fallback when LibraryName is blank, the structure is Name, the URL is outside the
            // library, or it does not reach the folder level.
            return await CreateUrlInformationBySolutionInformationAsync(url);
        }

        private async Task<UrlInformation.CytefenUrlInformation> GetUrlInformationByFolderSolutionAsync(string url, BalanceFolderInformation contactFolder)
        {
            // URLs under one contact folder share a single key, so the information built for the
            // first of them is returned for the others until the entry expires.
            var cacheKey = UrlNormalization.NormalizeAbsoluteUrlForKeyUsage(contactFolder.Url);

            return await TaskCache.GetOrAddAsync(cacheKey, async ce =>
            {
                ce.AbsoluteExpirationRelativeToNow = TaskCacheTimeToLive;

                var listItemId = await TryResolveAndEnsureListItemIdForFolderAsync(contactFolder.Url).ConfigureAwait(false);

                // Unlike the case solution, the title here is the folder name, not a list item's
                // title.
                var urlInformation = (await CreateUrlInformationBuilderForSolutionAsync(url).ConfigureAwait(false))
                                                        .WithTitle(contactFolder.Name)
                                                        .WithLocationListItemId(listItemId)
                                                        .Build();

                // Also stored in the global cache under the normalized folder key.
                CytefenUrlInformationCache.GetOrCreate(ClientProvider)
                                       .Add(cacheKey, urlInformation, DateTime.UtcNow.Add(GlobalCacheTimeToLive));

                return urlInformation;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns an id only if the folder's metadata names one and the location list actually has
        /// that item; otherwise it returns null.
        /// </summary>
        private async Task<int?> TryResolveAndEnsureListItemIdForFolderAsync(string folderUrl)
        {
            var listItemId = await TryResolveListItemIdForFolderAsync(folderUrl)
                .ConfigureAwait(false);

            if (listItemId == null)
            {
                return null;
            }

            var itemInformation = await QueryLocationListForItemInformationAsync(listItemId.Value);

            // Returns the id as reported by the fetched item, not the value read from the
            // metadata.
            return itemInformation?.Id;
        }

        [ItemCanBeNull]
        private async Task<int?> TryResolveListItemIdForFolderAsync(string folderUrl)
        {
            // Any exception during the folder lookup results in null instead of a failed
            // resolution.
            try
            {
                var folderInformationProvider =
                    FolderOperationProvider.GetOrCreateFolderInformationProviderForAzureContextProvider(
                        ClientProvider);

                var folderInformation = await folderInformationProvider.GetFolderAndItemInformationAsync(folderUrl).ConfigureAwait(false);

                // Item2 is the item part of the returned pair; when it is absent there is no
                // metadata, and the result is null.
                var metadata = folderInformation.Item2?.Metadata;

                if (metadata != null && metadata.ContainsKey(CytefenListItemIdFieldName))
                {
                    var listItemIdField = metadata[CytefenListItemIdFieldName];

                    // Only double values are accepted. For example, 42.0 gives 42, and the cast
                    // truncates 42.7 to 42. Values of any other type are not matched, giving null.
                    if (listItemIdField is double listItemIdFieldValue)
                    {
                        return (int)listItemIdFieldValue;
                    }
                }
            }
            catch
            {
                // ignored
            }

            return null;
        }

        private BalanceFolderInformation GetContactFolderByFolderStructure(string url, string siteUrl)
        {
            // Same guard as in the case solution: Name would make the resolver throw.
            if (FolderStructure == BalanceFolderStructure.Name)
            {
                return null;
            }

            var libraryUrl = $"{siteUrl}/{LibraryName}";

            return FolderByBalanceStructureResolver.GetFolderInformationByStructure(FolderStructure, libraryUrl, url);
        }

        private async Task<bool> IsSubSiteTypeLocationAsync(string url)
        {
            var contextInformation = await ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(ClientProvider)
                                           .GetContextInformationAsync(url, CytefenLogger).ConfigureAwait(false);

            // If the web URL differs from the site collection URL, the request URL belongs to a
            // subsite.
            return !contextInformation.SiteFullUrl.Equals(contextInformation.WebFullUrl);
        }

        private async Task<BalanceFolderInformation> GetContactFolderAsync(string url)
        {
            // This check repeats the library test that the balance resolver performs, but it also
            // rules out a blank LibraryName before any folder lookup is attempted.
            if (!await IsUrlBelowExpectedFolderContentLocationAsync(url).ConfigureAwait(false))
            {
                return null;
            }

            var contextInformation = await ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(ClientProvider)
                                                                     .GetContextInformationAsync(url, CytefenLogger).ConfigureAwait(false);

            return GetContactFolderByFolderStructure(url, contextInformation.SiteFullUrl);
        }

        private async Task<bool> IsUrlBelowExpectedFolderContentLocationAsync(CytefenUrl url)
        {
            // With no library configured, no URL counts as folder content.
            if (string.IsNullOrWhiteSpace(LibraryName))
            {
                return false;
            }

            var contextInformation = await ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(ClientProvider)
                                                                   .GetContextInformationAsync((string)url, CytefenLogger).ConfigureAwait(false);

            var libraryUrl = contextInformation.SiteFullUrl + "/" + LibraryName;

            // The concatenated string is passed where a CytefenUrl parameter is expected, so a
            // conversion from string is applied.
            return url.IsEqualOrSubUrlOf(libraryUrl);
        }
    }
}
