/*
 * Resolves URL information for solutions where each web is tied to an item in a location list. For
 * a URL, the context gives the site and web URLs, and the web gives the title. The list item id
 * comes from the web's properties or from the web URL's last segment, and is then confirmed in the
 * location list. Results are shared through TaskCache and written to the global URL information
 * cache. The folder solutions reuse the builder, the location list query and the solution-level
 * fallback.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.Item;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Implementations;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Web;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.UrlInformation;
using Cytefen.Restful.Shenanigans.Information.Web;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.SiteList
{
    internal class CytefenSiteListSolution : CytefenSolution
    {
        /// <summary>
        /// Required: the constructor throws ArgumentNullException when this is null.
        /// </summary>
        [NotNull]
        protected readonly CytefenHttpClientProvider ClientProvider;
        /// <summary>
        /// May be null; it is passed on as is to the providers.
        /// </summary>
        [CanBeNull]
        protected readonly ILogger CytefenLogger;

        /// <summary>
        /// List queried by QueryLocationListForItemInformationAsync, and recorded on every result
        /// built here.
        /// </summary>
        public string LocationListUrl { get; }

        public CytefenSiteListSolution(CytefenHttpClientProvider clientProvider, CytefenSolutionType solutionType, string title, string siteUrl, string webUrl,
                                    string locationListUrl, ILogger cytefenLogger = null)
            : base(solutionType, title, siteUrl, webUrl)
        {
            ClientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
            CytefenLogger = cytefenLogger;

            LocationListUrl = locationListUrl;
        }

        /// <summary>
        /// Results are shared per request URL through TaskCache, so concurrent calls for the
        /// same URL reuse one pending task for up to TaskCacheTimeToLive.
        /// </summary>
        public override async Task<UrlInformation.CytefenUrlInformation> GetUrlInformationAsync(string url)
        {
            // Runs outside the cache factory, so the context lookup happens on every call, even
            // when the task is already cached.
            var contextInformation = await ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(ClientProvider)
                                                                     .GetContextInformationAsync(url).ConfigureAwait(false);

            // The key is the raw URL, so URLs that differ only in case or in a trailing slash get
            // separate entries.
            return await TaskCache.GetOrAddAsync(url, async ce =>
            {
                ce.AbsoluteExpirationRelativeToNow = TaskCacheTimeToLive;

                var webInformation = await WebOperationProvider.GetOrCreateWebInformationProviderForAzureContextProvider(ClientProvider)
                                                               .GetWebInformationAsync(contextInformation.WebFullUrl).ConfigureAwait(false);

                // Called with the web URL, so every URL in the same web resolves to the same item
                // id.
                var listItemId = await TryResolveAndEnsureListItemIdAsync(contextInformation.WebFullUrl);

                var urlInformation = (await CreateUrlInformationBuilderForSolutionAsync(url))
                                                         .WithTitle(webInformation.Title)
                                                         .WithLocationListItemId(listItemId)
                                                         .Build();

                // For a site collection's root web the entry is stored under the request URL; for
                // any other web it is stored under the web URL.
                var cacheKey = ContextInformationExtensions.IsSiteCollectionRootWeb(contextInformation) ? url : contextInformation.WebFullUrl;

                CytefenUrlInformationCache.GetOrCreate(ClientProvider)
                                       .Add(cacheKey, urlInformation, DateTime.UtcNow.Add(GlobalCacheTimeToLive));

                return urlInformation;
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Two steps: read a candidate id, then confirm it by fetching that item from the location
        /// list. An id that cannot be read, or whose item is missing, gives null.
        /// </summary>
        protected async Task<int?> TryResolveAndEnsureListItemIdAsync(string webUrl)
        {
            var listItemId = await TryResolveListItemIdFromWebAsync(webUrl).ConfigureAwait(false);

            if (listItemId == null)
            {
                return null;
            }

            var itemInformation = await QueryLocationListForItemInformationAsync(listItemId.Value);

            return itemInformation?.Id;
        }

        [ItemCanBeNull]
        protected async Task<ItemInformation> QueryLocationListForItemInformationAsync(int itemId)
        {
            return await ItemOperationProvider.GetOrCreateItemInformationProvidersForAzureContextProvider(ClientProvider)
                                              .GetItemWithMetadataInList(LocationListUrl, itemId, CytefenLogger).ConfigureAwait(false);
        }

        [ItemCanBeNull]
        private async Task<int?> TryResolveListItemIdFromWebAsync(string webUrl)
        {
            // A new property provider is created on each call.
            var webPropertyProvider = new CytefenWebPropertyProvider(ClientProvider, CytefenLogger);

            var cytefenWebProperties = await webPropertyProvider.GetCytefenWebPropertiesAsync(webUrl).ConfigureAwait(false);

            // The web property takes precedence; for example, SiteItemId "17" gives 17. Blank or
            // non-numeric values fall through to the next step.
            if (!string.IsNullOrWhiteSpace(cytefenWebProperties.SiteItemId) && int.TryParse(cytefenWebProperties.SiteItemId, out var itemId))
            {
                return itemId;
            }

            // Fallback to the web URL's last segment: ".../sites/a/123" gives 123, while
            // ".../sites/a/team" or a URL ending in "/" gives null.
            if (int.TryParse(webUrl.Split('/').Last(), out var parsedItemId))
            {
                return parsedItemId;
            }

            return null;
        }

        /// <summary>
        /// Fills in the fields every result shares: URL, solution type and title, site and web
        /// URLs, and location list. Callers add the title and item id before calling Build.
        /// </summary>
        protected async Task<UrlInformation.CytefenUrlInformationBuilder> CreateUrlInformationBuilderForSolutionAsync(string url)
        {
            var contextInformation = await ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(ClientProvider)
                                                                     .GetContextInformationAsync(url);

            return new UrlInformation.CytefenUrlInformationBuilder()
                       .WithUrl(url)
                       .WithSolutionType(SolutionType)
                       .WithSolutionTitle(Title)
                       .WithSiteUrl(contextInformation.SiteFullUrl)
                       .WithWebUrl(contextInformation.WebFullUrl)
                       .WithLocationListUrl(LocationListUrl);
        }

        /// <summary>
        /// Solution-level result without a title or item id. It bypasses TaskCache, so every call
        /// rebuilds it and writes it to the global cache again under the raw URL.
        /// </summary>
        protected async Task<UrlInformation.CytefenUrlInformation> CreateUrlInformationBySolutionInformationAsync(string url)
        {
            var urlInformation = (await CreateUrlInformationBuilderForSolutionAsync(url)).Build();

            CytefenUrlInformationCache.GetOrCreate(ClientProvider)
                                   .Add(url, urlInformation, DateTime.UtcNow.Add(GlobalCacheTimeToLive)); 

            return urlInformation;
        }
    }
}
