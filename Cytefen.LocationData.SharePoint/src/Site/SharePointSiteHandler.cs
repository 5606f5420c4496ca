/*
 * Serves one SharePoint site as a location handler: the site itself is the root web item, and
 * queries return the site's lists and subwebs as a single paged stream. QueryPaged goes to
 * QueryListsAndWebs, which starts QueryWebsPaged and QueryListsPaged together and merges their
 * pages. ReadAll pages through lists only. GetWebById, GetListById and
 * CreateWebItemByLocationInformation look up single webs and lists. Most paths that build an item
 * also record its title in the schema provider's LocationTitleCache. Web items built from a URL
 * are kept in _webItemCache with a twelve-hour lifetime, and the user handler is created on first
 * use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.Cache.Implementations;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.LocationData.Abstraction.DataSource.Functions;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Location.Serialization;
using Cytefen.LocationData.Abstraction.Query;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Schema.Providers;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.SharePoint.Abstraction;
using Cytefen.LocationData.SharePoint.List;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.LocationInfo.Extensions;
using Cytefen.LocationData.SharePoint.Query;
using Cytefen.LocationData.SharePoint.Query.Builders.RestBuilder.Expressions;
using Cytefen.LocationData.SharePoint.Query.DeafultFilters;
using Cytefen.LocationData.SharePoint.Schema;
using Cytefen.LocationData.SharePoint.Site.Query;
using Cytefen.LocationData.SharePoint.Site.SupportedFunctions;
using Cytefen.LocationData.SharePoint.Tools;
using Cytefen.LocationData.SharePoint.User;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.Restful.Shenanigans.Information.Query;
using Cytefen.Restful.Shenanigans.Information.Web;

namespace Cytefen.LocationData.SharePoint.Site
{
    internal partial class SharePointSiteHandler : IHandler,
        ICreateContainer,
        ICreateContainerItem,
        IDelete,
        IQueryPaged,
        IReadAllPaged,
        ISave,
        ISupportedFunctions,
        ISerializationProvider,
        ISharePointSchemaProvider,
        ILocationFieldSchemaProvider,
        ILocationViewSchemaProvider
    {
        internal readonly CytefenHttpClientProvider HttpClientProvider;

        internal readonly SharePointSchemaProvider SchemaProvider;

        internal readonly ILogger Logger;

        private readonly SharePointHandlerItemProvider _handlerItemProvider;

        /// <summary>
        /// Backing field for SharePointUserHandler; stays null until that property is first read,
        /// then holds the handler for reuse.
        /// </summary>
        private SharePointUserHandler _sharePointUserHandler;
        public SharePointLocationInformation SiteLocationInformation { get; }

        /// <summary>
        /// Builds the user handler from the same client provider, schema provider, logger and site
        /// location as this handler.
        /// </summary>
        private SharePointUserHandler SharePointUserHandler
        {
            get
            {
                return _sharePointUserHandler ?? (_sharePointUserHandler = new SharePointUserHandler(
                           HttpClientProvider,
                           SchemaProvider,
                           Logger,
                           SiteLocationInformation));
            }
        }

        public ILocationInformation LocationInformation => SiteLocationInformation;

        /// <summary>
        /// Holds one task per lowercased web URL, so an entry can be a lookup that is still running
        /// or one that has finished; each entry is stored with _cacheTimeToLive.
        /// </summary>
        private readonly CacheSyncWithExpiryConcurrentImplementation<string, Task<IHandlerItem>> _webItemCache =
                new CacheSyncWithExpiryConcurrentImplementation<string, Task<IHandlerItem>>();

        /// <summary>
        /// Twelve hours, passed as the lifetime of every _webItemCache entry.
        /// </summary>
        private readonly TimeSpan _cacheTimeToLive = new TimeSpan(12, 0, 0);

        public ISerializer LocationInformationSerializer { get; } =
            new SharePointLocationInformationSerializer();

        public IReadOnlyList<Type> SupportedFunctions { get; } = SupportedSiteHandlerFunctions.SupportedFunctions;

        public SharePointSiteHandler(CytefenHttpClientProvider httpClientProvider, SharePointSchemaProvider schemaProvider,
            ILogger logger, SharePointLocationInformation siteLocationInformation,
            SharePointHandlerItemProvider handlerItemProvider)
        {
            // SiteLocationInformation must be assigned before RootFolder is built, because the
            // root web item receives it.
            SchemaProvider = schemaProvider;
            Logger = logger;
            _handlerItemProvider = handlerItemProvider;
            SiteLocationInformation = siteLocationInformation;
            HttpClientProvider = httpClientProvider;
            // The root folder wraps the site's own location and gets this handler as its owner. It
            // is typed as IContainerLocation, so the cast is needed to build its field values.
            RootFolder = new SharePointWebItem(this, SiteLocationInformation);
            ((SharePointWebItem)RootFolder).CreateFieldValueCollection();
        }

        /// <summary>
        /// Looks up a web by id under the site's web URL and wraps it in a new web item. This item
        /// is not cached, has no SourceItem and no field value collection, but its title is
        /// recorded under the web URL.
        /// </summary>
        public async Task<SharePointWebItem> GetWebById(Guid webId)
        {
            var webInformation =
                await WebOperationProvider.GetOrCreateWebInformationProviderForAzureContextProvider(HttpClientProvider)
                    .GetWebInformationAsync(SiteLocationInformation.WebUrl, webId).ConfigureAwait(false);

            // Uses the returned web URL in both URL slots, empty strings in the next two and -1 in
            // the last.
            var locationInformation = new
                SharePointLocationInformation(
                    SharePointLocationType.Web,
                    webInformation.Url,
                    this.SiteLocationInformation.SiteUrl,
                    webInformation.Url,
                    "",
                    "",
                    -1);

            var sharePointWebItem = new SharePointWebItem(this, locationInformation);

            SchemaProvider.LocationTitleCache.AddOrUpdateLocationTitleToCache(webInformation.Url,
                webInformation.Title);

            return sharePointWebItem;
        }

        public IContainerLocation RootFolder { get; }

        /// <summary>
        /// Returns one page of lists. Without currentPage it runs a new list query with the built
        /// filter and row limit. With currentPage it only asks that page for its next page.
        /// </summary>
        private async Task<IPagedResult> QueryListsPaged(LocationDataQuery query,
            SharePointLocationInformation containerLocationInformation, ListInformationQueryResultPage currentPage = null)
        {
            ListInformationQueryResultPage page;

            // Writes the options back into the query, so the next-page closure reuses the same
            // settings.
            query ??= new LocationDataQuery();
            var options = query.Options ?? new QueryOptions();
            query.Options = options;

            // Defaults to 30 rows when RowLimit is unset. QueryListsAndWebs keeps its own default
            // of 50 and does not write it back, so a merged query with no RowLimit gets list pages
            // of up to 30.
            var rowLimit = options.RowLimit ?? 30; //provide a default to save special handling elsewhere

            // The default list filter is always applied. An explicit Filter wins over
            // FreeTextFilter, and free text that is blank or whitespace is ignored. For example,
            // with Filter null and FreeTextFilter "hr", the result is the default filter AND title
            // contains "hr".
            BaseFilterCriteria filter = DefaultListFilter.Create();

            if (query.Filter != null)
            {
                filter = new CombineFilterCriteria(CombineOperator.And, filter, query.Filter);
            }
            else if (!string.IsNullOrWhiteSpace(query.FreeTextFilter))
            {
                var titleFilter = TitleContainsFilter.Create(query.FreeTextFilter);
                filter = new CombineFilterCriteria(CombineOperator.And, filter, titleFilter);
            }

            var filterExpression = FilterExpressionBuilder.BuildFilterExpression(filter);

            if (currentPage == null)
            {
                var pagedListInformation =
                    await new ListInformationQuery(this.HttpClientProvider, containerLocationInformation.WebUrl,
                            Logger)
                        .Execute(filterExpression, rowLimit).ConfigureAwait(false);

                page = pagedListInformation;
            }
            else
            {
                var pagedListInformation = await currentPage.GetNextPage().ConfigureAwait(false);

                page = pagedListInformation;
            }

            // Starts one container lookup per list, so all the lists on the page are resolved at
            // the same time.
            var itemTasks = page.Items
                .Select(async sourceItem =>
                    await CreateSharePointListRootFolderReference(containerLocationInformation, sourceItem)
                        .ConfigureAwait(false)).ToList();

            await Task.WhenAll(itemTasks).ConfigureAwait(false);

            // Awaiting the finished tasks again returns their results in the same order as
            // page.Items.
            var items = await Task.WhenAll(itemTasks).ConfigureAwait(false);

            var result = new PagedListAndWebSharePointQueryResult
            {
                Items = items,
            };

            // GetNextPage stays null on the last page; QueryListsAndWebs reads that null as "no
            // more lists".
            if (page.HasMorePages)
            {
                result.GetNextPage = () => QueryListsPaged(query, containerLocationInformation, page);
            }

            return result;
        }

        /// <summary>
        /// Resolves a list into its root-folder container, attaches the source ListInformation,
        /// records the list title under the list URL and refreshes the container's field values.
        /// </summary>
        private async Task<SharePointRootFolder> CreateSharePointListRootFolderReference(
            SharePointLocationInformation containerLocationInformation, ListInformation sourceItem)
        {
            var listLocationInfo = ListLocation.CreateListLocationInfoBySharePointLocationInfoAndListInformation(
                containerLocationInformation, sourceItem);
            // The cast throws InvalidCastException if the provider returns anything other than a
            // SharePointRootFolder.
            var listContainer = (SharePointRootFolder)await _handlerItemProvider
                .GetListContainerByListInformation(listLocationInfo)
                .ConfigureAwait(false);

            listContainer.SourceItem = sourceItem;

            SchemaProvider.LocationTitleCache.AddOrUpdateLocationTitleToCache(listLocationInfo.ListUrl,
                sourceItem.Title);

            listContainer.RefreshFieldValues();

            return listContainer;
        }

        /// <summary>
        /// Same paging pattern as QueryListsPaged, but for subwebs. Rows default to 50, the default
        /// web filter is used, and items are built here without going through the item provider.
        /// </summary>
        private async Task<IPagedResult> QueryWebsPaged(LocationDataQuery query,
            SharePointLocationInformation containerLocationInformation,
            WebInformationQueryResultPage currentPage = null)
        {
            WebInformationQueryResultPage page;

            query ??= new LocationDataQuery();
            var options = query.Options ?? new QueryOptions();
            query.Options = options;

            var rowLimit = options.RowLimit ?? 50; //provide a default to save special handling elsewhere

            BaseFilterCriteria filter = DefaultWebFilter.Create();

            if (query.Filter != null)
            {
                filter = new CombineFilterCriteria(CombineOperator.And, filter, query.Filter);
            }
            else if (!string.IsNullOrWhiteSpace(query.FreeTextFilter))
            {
                var titleFilter = TitleContainsFilter.Create(query.FreeTextFilter);
                filter = new CombineFilterCriteria(CombineOperator.And, filter, titleFilter);
            }

            var filterExpression = FilterExpressionBuilder.BuildFilterExpression(filter);

            if (currentPage == null)
            {
                var pagedListInformation =
                    await new WebInformationQuery(this.HttpClientProvider, containerLocationInformation.WebUrl,
                        Logger).Execute(filterExpression, rowLimit).ConfigureAwait(false);

                page = pagedListInformation;
            }
            else
            {
                var pagedListInformation = await currentPage.GetNextPage().ConfigureAwait(false);

                page = pagedListInformation;
            }

            var result = new PagedListAndWebSharePointQueryResult
            {
                Items = page.Items.Select(sourceItem =>
                {
                    // Joins the authority of the site URL with the web's server-relative URL. The
                    // result is the web item's location, its title cache key and its web URL.
                    var pathToWeb =
                        UrlHelperMethods.GetAuthority(SiteLocationInformation.SiteUrl) +
                        sourceItem.ServerRelativeUrl;

                    var webLocationInformation = new
                        SharePointLocationInformation(
                            SharePointLocationType.Web,
                            pathToWeb,
                            this.SiteLocationInformation.SiteUrl,
                            pathToWeb,
                            "",
                            pathToWeb,
                            -1);

                    // Field values are created only after SourceItem is set in the initializer.
                    var webItem = new SharePointWebItem(this, webLocationInformation) { SourceItem = sourceItem };

                    webItem.CreateFieldValueCollection();

                    SchemaProvider.LocationTitleCache.AddOrUpdateLocationTitleToCache(pathToWeb,
                        sourceItem.Title);

                    return webItem;
                }).ToList()
            };

            if (page.HasMorePages)
            {
                result.GetNextPage = () => QueryWebsPaged(query, containerLocationInformation, page);
            }

            return result;
        }

        /// <summary>
        /// Merges lists and webs into pages of at most pageSize items. Lists always come first, and
        /// surplus webs wait in NextPageItems. Example with RowLimit unset: pageSize is 50, the
        /// list page holds up to 30 and the web page up to 50. With 30 lists and 50 webs, page one
        /// has 30 lists plus 20 webs, and 30 webs are carried over.
        /// </summary>
        private async Task<IPagedResult> QueryListsAndWebs(LocationDataQuery query,
            SharePointLocationInformation containerLocationInformation,
            PagedListAndWebSharePointQueryResult currentPage)
        {
            query ??= new LocationDataQuery();
            var options = query.Options ?? new QueryOptions();
            query.Options = options;

            var rowLimit = options.RowLimit ?? 50; //provide a default to save special handling elsewhere

            var pageSize = rowLimit;

            var items = new List<IHandlerItem>();
            var nextPageItems = new List<IHandlerItem>();

            if (currentPage == null)
            {
                var webQueryTask = QueryWebsPaged(query, containerLocationInformation);
                // Both queries are started before either is awaited, so they run at the same time.
                var listQueryTask = QueryListsPaged(query, containerLocationInformation);

                var webPage = await webQueryTask.ConfigureAwait(false);
                var listPage = await listQueryTask.ConfigureAwait(false);

                items = listPage.Items.ToList();

                nextPageItems = new List<IHandlerItem>();

                if (webPage.Items != null)
                {
                    // pageSize minus the list count gives the free slots. If the list page is
                    // already full, Take gets zero or a negative count and returns nothing, so
                    // every web is carried over.
                    var itemsToTake = webPage.Items.Take(pageSize - listPage.Items.Count).ToList();
                    var itemsToSkip = webPage.Items.Skip(itemsToTake.Count).ToList();

                    nextPageItems = itemsToSkip;

                    items.AddRange(itemsToTake);
                }

                var result = new PagedListAndWebSharePointQueryResult
                {
                    Items = items,
                    NextPageItems = nextPageItems,
                    GetNextListPage = listPage.GetNextPage,
                    GetNextWebPage = webPage.GetNextPage
                };

                // The first page always offers a continuation. If nothing remains, the following
                // call returns an empty page with no continuation, which ends the chain.
                result.GetNextPage = () => QueryListsAndWebs(query, containerLocationInformation, result);

                return result;
            }
            else
            {
                // For later pages, the continuations saved on currentPage drive the fetches, and
                // webs carried over from the previous page are queued first.
                var nextPage = new PagedListAndWebSharePointQueryResult();

                if (currentPage?.NextPageItems != null)
                {
                    nextPageItems.AddRange(currentPage.NextPageItems);
                }

                // Calling both delegates before awaiting either starts the list and web fetches
                // together. A null delegate means that source has no more pages.
                var nextListPageTask = currentPage.GetNextListPage?.Invoke();
                var nextWebPageTask = currentPage.GetNextWebPage?.Invoke();

                IPagedResult nextListPage = null;
                IPagedResult nextWebPage = null;

                var hasMoreLists = false;

                // If no list page is fetched, items stays empty and the page is built only from
                // webs.
                if (nextListPageTask != null)
                {
                    nextListPage = await nextListPageTask.ConfigureAwait(false);
                }

                if (nextWebPageTask != null)
                {
                    nextWebPage = await nextWebPageTask.ConfigureAwait(false);
                    nextPage.GetNextWebPage = nextWebPage.GetNextPage;
                }

                if (nextListPage != null)
                {
                    items = nextListPage.Items.ToList();
                    hasMoreLists = nextListPage.GetNextPage != null;
                    nextPage.GetNextListPage = nextListPage.GetNextPage;
                }

                // While more list pages remain, this page holds only the next list page. The
                // fetched webs are queued behind the carried ones until the lists are used up.
                if (hasMoreLists)
                {
                    if (nextWebPage?.Items != null)
                    {
                        nextPageItems.AddRange(nextWebPage.Items);
                    }

                    nextPage.GetNextPage = () => QueryListsAndWebs(query, containerLocationInformation, nextPage);
                }
                else
                {
                    // Once the lists are used up, carried webs fill the page before any newly
                    // fetched webs. Example: pageSize 50, no list page and 30 carried webs gives
                    // items 30. The fresh web page of 50 then adds 20 more, and 30 are queued.
                    if (nextPageItems.Count > 0)
                    {
                        var itemsToTake = nextPageItems.Take(pageSize - items.Count).ToList();
                        var itemsToSkip = nextPageItems.Skip(itemsToTake.Count).ToList();

                        nextPageItems = itemsToSkip;

                        items.AddRange(itemsToTake);
                    }

                    // The page is already full, so the whole new web page is queued for later
                    // pages.
                    if (items.Count >= pageSize)
                    {
                        if (nextWebPage?.Items?.Count > 0)
                        {
                            nextPageItems.AddRange(nextWebPage.Items);
                        }

                        nextPage.GetNextPage =
                            () => QueryListsAndWebs(query, containerLocationInformation, nextPage);
                    }
                    else
                    {
                        if (nextWebPage?.Items?.Count > 0)
                        {
                            var webItemsToTake = nextWebPage.Items.Take(pageSize - items.Count)
                                .ToList();
                            var webItemsToSkip = nextWebPage.Items.Skip(webItemsToTake.Count).ToList();

                            nextPageItems.AddRange(webItemsToSkip);

                            items.AddRange(webItemsToTake);
                        }

                        if (items.Count < pageSize && nextPageItems.Count > 0)
                        {
                            var itemsToTake = nextPageItems.Take(pageSize - items.Count)
                                .ToList();
                            var itemsToSkip = nextPageItems.Skip(itemsToTake.Count).ToList();

                            nextPage.NextPageItems = itemsToSkip;

                            items.AddRange(itemsToTake);
                        }

                        // A continuation is offered only while the web source has more pages or
                        // webs remain queued; otherwise GetNextPage stays null and paging stops.
                        if (nextWebPage?.GetNextPage != null || nextPageItems.Count > 0)
                        {
                            nextPage.GetNextPage = () =>
                                QueryListsAndWebs(query, containerLocationInformation, nextPage);
                        }
                    }
                }

                nextPage.NextPageItems = nextPageItems;
                nextPage.Items = items;

                return nextPage;
            }
        }

        /// <summary>
        /// Returns a web item for a URL through _webItemCache. The key is lowercased, so URLs that
        /// differ only in letter case share one entry. On a miss, the factory fetches the web's
        /// information, sets it as SourceItem and builds field values. Unlike the query paths, it
        /// does not write to the title cache.
        /// </summary>
        internal Task<IHandlerItem> CreateWebItemByLocationInformation(string webUrl)
        {
            return _webItemCache.GetCreateUpdate(webUrl.ToLower(), async () =>
            {
                var webInformation = await WebOperationProvider
                    .GetOrCreateWebInformationProviderForAzureContextProvider(HttpClientProvider)
                    .GetWebInformationAsync(webUrl)
                    .ConfigureAwait(false);

                var locationInformation = new
                    SharePointLocationInformation(
                        SharePointLocationType.Web,
                        webUrl,
                        this.SiteLocationInformation.SiteUrl,
                        webUrl,
                        string.Empty,
                        webUrl,
                        -1);

                var sharePointWebItem = new SharePointWebItem(this, locationInformation)
                {
                    SourceItem = webInformation
                };

                sharePointWebItem.CreateFieldValueCollection();

                return sharePointWebItem;
            }, _cacheTimeToLive);
        }

        /// <summary>
        /// Looks up the list in the root web when webId is null or Guid.Empty. Otherwise it first
        /// resolves that web by id and looks up the list under that web's URL.
        /// </summary>
        public async Task<IContainerLocation> GetListById(Guid listId, Guid? webId)
        {
            var lookupWeb = (SharePointWebItem)RootFolder;

            if (webId.HasValue && webId != Guid.Empty)
            {
                lookupWeb = await GetWebById(webId.Value).ConfigureAwait(false);
            }

            var listInformation =
                await ListOperationProvider.GetOrCreateListInformationProvidersForAzureContextProvider(
                        HttpClientProvider)
                    .GetListInformationAsync(lookupWeb.WebItemLocationInformation.WebUrl, listId)
                    .ConfigureAwait(false);

            var container = await CreateSharePointListRootFolderReference(
                    lookupWeb.WebItemLocationInformation, listInformation)
                .ConfigureAwait(false);

            return container;
        }

        public IContainerLocation GetUserHandler()
        {
            return SharePointUserHandler;
        }

        /// <summary>
        /// The scope is used only if it is a container whose location is SharePoint location
        /// information; otherwise the site's location is used. A query of another IQuery type makes
        /// the cast throw, while a null query is replaced by a new one inside.
        /// </summary>
        public Task<IPagedResult> QueryPaged(IQuery query, IScope scope = null)
        {
            var containerLocationInformation =
                (scope as IContainerLocation)?.LocationInformation as SharePointLocationInformation ??
                SiteLocationInformation;
            return QueryListsAndWebs((LocationDataQuery)query, containerLocationInformation, null);
        }

        /// <summary>
        /// Pages through lists only, never subwebs, with pageSize carried as the row limit of an
        /// otherwise empty query.
        /// </summary>
        public Task<IPagedResult> ReadAll(IContainerLocation parentContainer = null, int pageSize = 30)
        {
            var query = EmptyPageSizeQuery.Create(pageSize);
            var containerLocationInformation =
                parentContainer?.LocationInformation as SharePointLocationInformation ?? SiteLocationInformation;
            return QueryListsPaged(query, containerLocationInformation);
        }

        /// <summary>
        /// Reads the list's information by its web URL and list URL, with no caching at this level.
        /// </summary>
        internal Task<ListInformation> ReadListInformation(SharePointLocationInformation locationInformation)
        {
            return ListOperationProvider.GetOrCreateListInformationProvidersForAzureContextProvider(
                HttpClientProvider).GetListInformationAsync(locationInformation.WebUrl, locationInformation.ListUrl);
        }

        internal Task<WebInformation> ReadWebInformation(SharePointLocationInformation locationInformation)
        {
            return WebOperationProvider.GetOrCreateWebInformationProviderForAzureContextProvider(HttpClientProvider)
                .GetWebInformationAsync(locationInformation.WebUrl);
        }

        /// <summary>
        /// A null location falls back to the root folder, so the site's own fields are returned.
        /// </summary>
        public Task<IReadOnlyDictionary<string, IField>> GetLocationFields(IContainerLocation location)
        {
            return SchemaProvider.GetLocationFields(location ?? RootFolder);
        }

        /// <summary>
        /// A null location falls back to the root folder; viewType is passed through unchanged.
        /// </summary>
        public Task<IReadOnlyList<IView>> GetLocationViews(IContainerLocation location, string viewType = "")
        {
            return SchemaProvider.GetLocationViews(location ?? RootFolder, viewType);
        }
    }
}
