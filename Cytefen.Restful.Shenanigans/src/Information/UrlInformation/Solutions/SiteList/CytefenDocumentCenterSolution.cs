/*
 * Resolves URL information for a document-center solution by first trying to read list information
 * for the URL. If that succeeds and the list's root folder name is the letter L followed by an
 * integer, the result is built per list through the instance task cache and carries the matching
 * location list item id. Otherwise it is built from solution data alone, adding the list URL and
 * title when list information exists. Both paths store the result in the shared URL information
 * cache for GlobalCacheTimeToLive.
 */
using System;
using System.Threading.Tasks;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Implementations;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.UrlInformation;
using Cytefen.SharePoint.Abstractions.Model.FileSystem;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;
using Cytefen.Logging;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.SiteList
{
    internal class CytefenDocumentCenterSolution : CytefenSiteListSolution
    {
        public CytefenDocumentCenterSolution(CytefenHttpClientProvider clientProvider, string? title, string siteUrl, string webUrl, string locationListUrl, ILogger? cytefenLogger = null) : base(clientProvider,
                                                                                                                                                                                                  CytefenSolutionType.DocumentCenterLite,
                                                                                                                                                                                                  title,
                                                                                                                                                                                                  siteUrl,
                                                                                                                                                                                                  webUrl,
                                                                                                                                                                                                  locationListUrl,
                                                                                                                                                                                                  cytefenLogger)
        {
        }

        public override async Task<UrlInformation.CytefenUrlInformation> GetUrlInformationAsync(string url)
        {
            // Null here means the list lookup threw; see TryGetListInformationAsync.
            var listInformation = await this.TryGetListInformationAsync(url).ConfigureAwait(false);

            // Example: a root folder named L42 parses to 42 and takes the per-list path. A name
            // such as Documents parses to null and falls through.
            if (listInformation is { } && GetCytefenListIdentifierByListName(listInformation.RootFolder.Name) is not null)
                return await this.GetUrlInformationByListInformationAsync(url, listInformation).ConfigureAwait(false);

            return await this.CreateUrlInformationBySolutionInformationAsync(url, listInformation);
        }

        private async Task<UrlInformation.CytefenUrlInformation> CreateUrlInformationBySolutionInformationAsync(string url, ListInformation? listInformation = null)
        {
            var urlInformationBuilder = await this.CreateUrlInformationBuilderForSolutionAsync(url);

            var cacheKey = url;

            if (listInformation is { })
            {
                // GetLeftPart(UriPartial.Authority) keeps only scheme, host and port, so the key
                // is that authority plus "/" plus the list's server-relative URL, independent of
                // the rest of the requested path. new Uri throws on a relative or malformed url.
                var leftPart = new Uri(url).GetLeftPart(UriPartial.Authority);

                cacheKey = leftPart + "/" + listInformation.RootFolder.ServerRelativeUrl;

                urlInformationBuilder.WithListUrl(listInformation.RootFolder.ServerRelativeUrl)
                                     .WithTitle(listInformation.Title);
            }

            var urlInformation = urlInformationBuilder.Build();
            CytefenUrlInformationCache.GetOrCreate(this.ClientProvider).Add(cacheKey, urlInformation, DateTime.UtcNow.Add(GlobalCacheTimeToLive));
            return urlInformation;
        }

        internal async Task<UrlInformation.CytefenUrlInformation> GetUrlInformationByListInformationAsync(string url, ListInformation listInformation)
        {
            // Keyed by the root folder's server-relative URL, so all URLs within one list share
            // one result for TaskCacheTimeToLive. That result's Url is the one from the call that
            // created the entry.
            return await this.TaskCache.GetOrAddAsync(listInformation.RootFolder.ServerRelativeUrl, async ce =>
                             {
                                 ce.AbsoluteExpirationRelativeToNow = TaskCacheTimeToLive;
                                 // Runs inside the factory, so the location list is queried only
                                 // when the task cache has to create the entry.
                                 var listItemId = await this.TryResolveAndEnsureListItemIdAsync(listInformation);

                                 var urlInformation = await this.CreateUrlInformationBuilderForSolutionAsync(url)
                                                                .ConfigureAwait(false);

                                 var urlInformationResult = urlInformation.WithTitle(listInformation.Title)
                                                                          .WithLocationListItemId(listItemId)
                                                                          .WithListUrl(listInformation.RootFolder.ServerRelativeUrl)
                                                                          .Build();

                                 var urlInfoCache = CytefenUrlInformationCache.GetOrCreate(this.ClientProvider);
                                 var leftPart = new Uri(url).GetLeftPart(UriPartial.Authority);
                                 var cacheKey = leftPart + "/" + listInformation.RootFolder.ServerRelativeUrl;

                                 // Uses the same key scheme as
                                 // CreateUrlInformationBySolutionInformationAsync, so the shared
                                 // cache holds one key per list whichever path produced it.
                                 urlInfoCache.Add(cacheKey, urlInformationResult, DateTime.UtcNow.Add(GlobalCacheTimeToLive));
                                 return urlInformationResult;
                             })
                             .ConfigureAwait(false);
        }

        private async Task<int?> TryResolveAndEnsureListItemIdAsync(ListInformation listInformation)
        {
            var listIdentifier = GetCytefenListIdentifierByListName(listInformation.RootFolder.Name);

            if (listIdentifier is null)
                return null;

            // The ?. yields null when the location list query returns nothing; otherwise it yields
            // the item's Id.
            return (await this.QueryLocationListForItemInformationAsync(listIdentifier.Value))?.Id;
        }

        /// <summary>
        /// Parses names of the form L followed by a number, ignoring the case of the letter. "l7"
        /// gives 7, "L" gives null because nothing follows, and "Lib" gives null because "ib" is
        /// not an integer. int.TryParse uses its default integer style, so a sign is accepted and
        /// "L-3" gives -3.
        /// </summary>
        private static int? GetCytefenListIdentifierByListName(string listName)
        {
            if (listName.StartsWith("l", StringComparison.OrdinalIgnoreCase) == false)
                return null;

            if (listName.Length <= 1)
                return null;

            if (int.TryParse(listName.Substring(1), out var parsedId))
                return parsedId;

            return null;
        }

        /// <summary>
        /// Any exception from the list provider is swallowed and reported as null. The caller then
        /// takes the solution-only path instead of failing the request.
        /// </summary>
        private async Task<ListInformation?> TryGetListInformationAsync(string url)
        {
            try
            {
                return await ListOperationProvider.GetOrCreateListInformationProvidersForAzureContextProvider(this.ClientProvider)
                                                  .GetListInformationAsync(url)
                                                  .ConfigureAwait(false);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
