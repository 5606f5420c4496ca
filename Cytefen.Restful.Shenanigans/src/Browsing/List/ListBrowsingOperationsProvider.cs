using Cytefen.Extensions.Caching.Memory;
using Cytefen.Restful.Shenanigans.Browsing.List.Objects;
using Cytefen.Restful.Shenanigans.Browsing.List.Operations;
using Cytefen.Restful.Shenanigans.Browsing.List.Query.Builders.CamlBuilder;
using Cytefen.Restful.Shenanigans.Browsing.List.Query;
using Cytefen.Restful.Shenanigans.Browsing.List.Schema;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Information.Extended.List;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.UrlUtilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.Restful.Shenanigans.Browsing.List.Mapping;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.List
{
    /// <summary>
    /// Provides browsing operations for SharePoint lists, such as querying items and retrieving list information.
    /// </summary>
    public class ListBrowsingOperationsProvider
    {
        /// <summary>
        /// Gets or sets the maximum number of request attempts for operations that support retries.
        /// </summary>
        /// <remarks>This property determines how many times an operation can be retried if it fails due
        /// to transient errors, such as timeouts or service throttling. The default value is 5. Adjust this value to
        /// balance between retry persistence and resource usage or operation timeout requirements.</remarks>
        public int MaximumRequestAttempts { get; set; } = 5;

        /// <summary>
        /// Retrieves or creates a shared instance of the ListBrowsingOperationsProvider for the specified client
        /// provider.
        /// </summary>
        /// <remarks>The returned provider instance is cached per client provider and has an absolute
        /// cache expiration time, after which a new instance is created on subsequent requests. This method is
        /// thread-safe and suitable for scenarios where per-client reuse is required, such as dependency injection or
        /// service registration.</remarks>
        /// <param name="cytefenHttpClientProvider">The client provider used to configure the behavior and configuration of the returned
        /// ListBrowsingOperationsProvider instance. Cannot be null.</param>
        /// <returns>A shared ListBrowsingOperationsProvider instance associated with the specified client provider. If an
        /// instance for the client provider does not exist in the cache, a new instance is created and cached for
        /// future use.</returns>
        /// <exception cref="ArgumentNullException">Thrown if cytefenHttpClientProvider is null.</exception>
        [NotNull]
        public static ListBrowsingOperationsProvider GetOrCreateListBrowsingOperationsProviderExtendedForCytefenHttpClientProvider(CytefenHttpClientProvider cytefenHttpClientProvider)
        {
            if (cytefenHttpClientProvider is null)
            {
                throw new ArgumentNullException(nameof(cytefenHttpClientProvider));
            }
            // Each client provider maps to one cached instance; the factory runs only when no live
            // entry exists, so the 24-hour expiry is set once per created instance. After expiry
            // the next call builds a fresh provider, and callers still holding the old one keep
            // using it.
            return PerCytefenHttpClientProviderInstanceCache.GetOrAdd(cytefenHttpClientProvider, cacheEntry =>
            {
                // Cache each instance of ListBrowsingOperationsProvider for 24 hours
                cacheEntry.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                return new ListBrowsingOperationsProvider(cytefenHttpClientProvider);
            });
        }

        /// <summary>
        /// Isolated cache so these provider entries cannot collide with or be evicted by other
        /// cached data keyed on the same client provider.
        /// </summary>
        [NotNull]
        private static readonly IAppCache PerCytefenHttpClientProviderInstanceCache = CachingHelpers.CreateIsolatedMemoryAppCache();
        /// <summary>
        /// Absolute, not sliding: an instance is replaced after 24 hours even if it is used
        /// constantly.
        /// </summary>
        private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24);

        /// <summary>
        /// Kept so every operation object and page request built here uses the same client provider
        /// as the shared information provider.
        /// </summary>
        private readonly CytefenHttpClientProvider _clientProvider;

        [NotNull]
        private readonly ListInformationProvider _listInformationProvider;

        [NotNull]
        private readonly ListBrowsingContextSchemaProvider _listBrowsingContextSchemaProvider;

        /// <summary>
        /// Initializes a new instance of the ListBrowsingOperationsProvider class using the specified HTTP client
        /// provider.
        /// </summary>
        /// <remarks>This constructor initializes all internal dependencies required for list browsing
        /// operations. Ensure that the provided client provider is properly configured for authentication and HTTP
        /// communication with SharePoint.</remarks>
        /// <param name="clientProvider">The provider used to create and manage HTTP client instances for communicating with SharePoint and retrieving
        /// list information. Cannot be null.</param>
        /// <exception cref="ArgumentNullException">Thrown if clientProvider is null.</exception>
        public ListBrowsingOperationsProvider(
            CytefenHttpClientProvider clientProvider)
        {
            _clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
            // The information provider is itself shared per client provider, so list fields and
            // views it caches are reused across all browsing instances for that client.
            _listInformationProvider = ListInformationProvider.GetOrCreateListOperationProviderExtendedForCytefenHttpClientProvider(clientProvider);
            // The schema provider gets the same client provider, so schema lookups resolve to the
            // same shared information provider and its cache.
            _listBrowsingContextSchemaProvider = new ListBrowsingContextSchemaProvider(clientProvider);
        }

        /// <summary>
        /// Asynchronously retrieves a paged collection of items from the specified SharePoint list or folder using the specified view.
        /// </summary>
        /// <remarks>This method performs a paged query against a SharePoint server and may involve
        /// multiple network operations depending on the size of the result set. The returned <see
        /// cref="ListPagedResult"/> object includes metadata about the executed query and provides methods to retrieve
        /// additional pages if available.</remarks>
        /// <param name="listOrFolderUrl">The absolute URL of the SharePoint list or folder containing the items to retrieve. Must not be null or empty.
        /// The URL must point to a valid SharePoint list or folder.</param>
        /// <param name="viewId">The unique identifier of the SharePoint view to use for retrieving items. If null, the default view of the list is used.</param>
        /// <param name="pageSize">The maximum number of items to include in each page of results. Defaults to the row limit defined in the view.</param>
        /// <param name="freeTextFilter">An optional string used to filter items by free text. If null or empty, no additional filtering is applied.</param>
        /// <param name="logger">An optional logger used to log diagnostic information about the query execution.</param>
        /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
        /// <returns>A <see cref="ListPagedResult"/> object containing the retrieved items and metadata
        /// about the query execution, including pagination information if more pages are available.</returns>
        /// <exception cref="Exception">Thrown when no default view can be found on the specified list.</exception>
        /// <exception cref="ArgumentNullException">Thrown if listOrFolderUrl is null, empty, or consists only of white-space characters.</exception>
        public async Task<ListPagedResult> GetItemsByViewAsync(string listOrFolderUrl,
            Guid? viewId = null,
            int? pageSize = null,
            string? freeTextFilter = null,
            ILogger? logger = null,
            CancellationToken? cancellationToken = null)
        {
            if (string.IsNullOrWhiteSpace(listOrFolderUrl))
            {
                throw new ArgumentNullException(nameof(listOrFolderUrl));
            }

            // The default view is always fetched first, even when a view id is given; with an id
            // this costs one extra lookup whose result is discarded.
            ViewInformationExtended view = await _listInformationProvider.GetDefaultViewAsync(listOrFolderUrl, logger, cancellationToken).ConfigureAwait(false);
            if (viewId.HasValue)
            {
                // A view id replaces the default view; if the lookup yields null, the exception
                // below still reports a missing default view.
                view = await _listInformationProvider.GetViewByIdAsync(listOrFolderUrl, viewId.Value, logger, cancellationToken).ConfigureAwait(false);
            }
            if (view is null)
            {
                throw new Exception($"No default view found in list {listOrFolderUrl}");
            }

            string sharePointRootUrl = new Uri(listOrFolderUrl).GetLeftPart(UriPartial.Authority);

            // Without an explicit size the page size follows the view's own row limit, unlike the
            // query-based overloads, which fall back to 50.
            pageSize = pageSize ?? view.RowLimit;
            ViewWithReplaceGroupOperation op = new(_clientProvider, logger, MaximumRequestAttempts);
            // Items are queried by the resolved view's id, so a null viewId still queries the
            // default view's id.
            var queryResult = await op.QueryItemsAsync(listOrFolderUrl, pageSize.Value, view.Id, freeTextFilter, cancellationToken).ConfigureAwait(false);

            // The schema uses the caller's viewId, not view.Id; when it is null the schema
            // provider resolves the default view by itself.
            var browsingSchema = await _listBrowsingContextSchemaProvider.GetBrowsingSchemaAsync(listOrFolderUrl, viewQuery: null, viewId: viewId, logger: logger, cancellationToken: cancellationToken).ConfigureAwait(false);

            var listFields = await _listInformationProvider.GetFieldsAsync(listOrFolderUrl, logger, cancellationToken).ConfigureAwait(false);

            var items = RenderListResultMapper.Map(queryResult.Items, listFields, sharePointRootUrl);

            // A next-page delegate is attached only when more pages exist; it captures this page's
            // result and schema so later pages reuse them without fetching the schema again.
            var returnResult = queryResult.HasMorePages ? new ListPagedResult(items, browsingSchema.Fields, browsingSchema.Views, queryResult.NumberOfRequestsExecuted,
                cancelToken => GetNextPageAsync(queryResult, browsingSchema, listFields, sharePointRootUrl, cancelToken))
            :
            new ListPagedResult(items, browsingSchema.Fields, browsingSchema.Views, queryResult.NumberOfRequestsExecuted);

            // Cancellation is checked once more after all awaits, so a token cancelled during the
            // last step still throws instead of returning a result.
            cancellationToken?.ThrowIfCancellationRequested();

            return returnResult;
        }

        /// <summary>
        /// Asynchronously retrieves a paged collection of items from the specified list or folder, applying view, filter, and sorting
        /// criteria.
        /// </summary>
        /// <remarks>This method supports advanced querying scenarios, including custom views, complex
        /// filters, and sorting. The returned <see
        /// cref="ListPagedResult"/> object includes metadata such as the number of requests executed and provides
        /// methods to retrieve additional pages if available. For best results, specify only the required fields in
        /// <paramref name="selectFields"/> to optimize performance.</remarks>
        /// <param name="listOrFolderUrl">The absolute URL of the SharePoint list or folder containing the items to retrieve. Must not be null or empty.</param>
        /// <param name="viewName">The internal name of the view to use when querying items. Determines which fields and sorting are used. Must not be null or
        /// empty.</param>
        /// <param name="filter">A filter criteria that restricts the items returned. If null, no filtering is applied.</param>
        /// <param name="selectFields">An optional list of field names to include in the result set. If null, all fields defined in the view are returned.</param>
        /// <param name="orderBy">An optional list of sorting criteria that determines the order of returned items. If null, the natural order of
        /// the view is used.</param>
        /// <param name="options">Optional query options that control pagination, paging, and other query execution settings.</param>
        /// <param name="pageSize">The maximum number of items to include in each result page. If null, the default page size from the view is used.</param>
        /// <param name="freeTextFilter">An optional free-text search string used to filter items across multiple fields. If null or empty, no free-text filtering is
        /// applied.</param>
        /// <param name="logger">An optional logger used to record diagnostic information about query execution.</param>
        /// <param name="cancellationToken">An optional cancellation token that can be used to cancel the asynchronous operation.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains a <see cref="ListPagedResult"/> with the
        /// items matching the specified criteria, metadata about the query execution, and support for retrieving
        /// additional pages if available.</returns>
        public Task<ListPagedResult> GetItemsAsync(string listOrFolderUrl,
            string viewName,
            BaseFilterCriteria? filter, IReadOnlyList<string>? selectFields = null, IReadOnlyList<OrderByCriteria>? orderBy = null,
            QueryOptions? options = null, int? pageSize = null,
            string? freeTextFilter = null,
            ILogger? logger = null, CancellationToken? cancellationToken = null)
        {
            // Bundles the separate criteria into one ViewQuery; a null filter, select list or
            // order list reaches the query builder unchanged.
            ViewQuery viewQuery = new ViewQuery(filter, selectFields, orderBy, options);
            return GetItemsAsync(listOrFolderUrl, viewName, viewQuery, pageSize: pageSize, freeTextFilter: freeTextFilter, logger: logger, cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Asynchronously retrieves a paged collection of items from the specified list or folder, applying view, filter, and sorting
        /// criteria.
        /// </summary>
        /// <remarks>This method supports advanced querying scenarios, including custom views, complex
        /// filters, and sorting. The returned <see
        /// cref="ListPagedResult"/> object includes metadata such as the number of requests executed and provides
        /// methods to retrieve additional pages if available.</remarks>
        /// <param name="listOrFolderUrl">The absolute URL of the SharePoint list or folder containing the items to retrieve. Must not be null or empty.</param>
        /// <param name="viewName">The internal name of the view to use when querying items. Determines which fields and sorting are used. Must not be null or
        /// empty.</param>
        /// <param name="viewQuery">The query parameters including filter criteria, fields to select, and sorting options.</param>
        /// <param name="pageSize">The maximum number of items to include in each result page. If null, the default page size from the view is used.</param>
        /// <param name="freeTextFilter">An optional free-text search string used to filter items across multiple fields. If null or empty, no free-text filtering is
        /// applied.</param>
        /// <param name="logger">An optional logger used to record diagnostic information about query execution.</param>
        /// <param name="cancellationToken">An optional cancellation token that can be used to cancel the asynchronous operation.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains a <see cref="ListPagedResult"/> with the
        /// items matching the specified criteria, metadata about the query execution, and support for retrieving
        /// additional pages if available.</returns>
        public async Task<ListPagedResult> GetItemsAsync(string listOrFolderUrl,
            string viewName,
            ViewQuery viewQuery,
            int? pageSize = null,
            string? freeTextFilter = null,
            ILogger? logger = null, CancellationToken? cancellationToken = null)
        {
            if (string.IsNullOrWhiteSpace(listOrFolderUrl))
            {
                throw new ArgumentNullException(nameof(listOrFolderUrl));
            }
            if (viewQuery is null)
            {
                throw new ArgumentNullException(nameof(viewQuery));
            }
            if (string.IsNullOrWhiteSpace(viewName))
            {
                throw new ArgumentNullException(nameof(viewName));
            }

            // The named view supplies only its id and row limit; filtering, columns and sorting
            // come from viewQuery.
            ViewInformationExtended view = await _listInformationProvider.GetViewByInternalNameAsync(listOrFolderUrl, viewName, logger, cancellationToken).ConfigureAwait(false);
            // Resolved here so the view's row limit wins over viewQuery.Options.PageSize and the
            // default of 50 applied further down.
            pageSize = pageSize ?? view.RowLimit;

            var result = await GetItemsAsync(listOrFolderUrl, viewQuery, viewId: view.Id, pageSize: pageSize, freeTextFilter: freeTextFilter, logger: logger, cancellationToken: cancellationToken).ConfigureAwait(false);

            cancellationToken?.ThrowIfCancellationRequested();

            return result;
        }

        /// <summary>
        /// Asynchronously retrieves a paged collection of items from the specified list or folder, applying view, filter, and sorting
        /// criteria.
        /// </summary>
        /// <remarks>This method supports advanced querying scenarios, including custom views, complex
        /// filters, and sorting. If no view is specified, the default view of the list is used. The returned <see
        /// cref="ListPagedResult"/> object includes metadata such as the number of requests executed and provides
        /// methods to retrieve additional pages if available. For best results, specify only the required fields in
        /// <paramref name="selectFields"/> to optimize performance.</remarks>
        /// <param name="listOrFolderUrl">The absolute URL of the SharePoint list or folder containing the items to retrieve. Must not be null or empty.</param>
        /// <param name="filter">An optional filter criteria that restricts the items returned. If null, no filtering is applied.</param>
        /// <param name="selectFields">An optional list of field names to include in the result set. If null, all fields defined in the view are returned.</param>
        /// <param name="orderBy">An optional list of sorting criteria that determines the order of returned items. If null, the natural order of
        /// the view is used.</param>
        /// <param name="options">Optional query options that control pagination, paging, and other query execution settings.</param>
        /// <param name="viewId">The unique identifier of the SharePoint view to use for retrieving items. If null, the default view of the list is used.</param>
        /// <param name="pageSize">The maximum number of items to include in each result page. If null, the page size from the query options, or 50, is used.</param>
        /// <param name="freeTextFilter">An optional free-text search string used to filter items across multiple fields. If null or empty, no free-text filtering is
        /// applied.</param>
        /// <param name="logger">An optional logger used to record diagnostic information about query execution.</param>
        /// <param name="cancellationToken">An optional cancellation token that can be used to cancel the asynchronous operation.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains a <see cref="ListPagedResult"/> with the
        /// items matching the specified criteria, metadata about the query execution, and support for retrieving
        /// additional pages if available.</returns>
        public Task<ListPagedResult> GetItemsAsync(string listOrFolderUrl,
                BaseFilterCriteria? filter = null, IReadOnlyList<string>? selectFields = null, IReadOnlyList<OrderByCriteria>? orderBy = null,
                QueryOptions? options = null,
                Guid? viewId = null, int? pageSize = null,
                string? freeTextFilter = null,
                ILogger? logger = null, CancellationToken? cancellationToken = null)
        {
            // Same bundling as the named-view overload; viewId stays null unless given, so the
            // default view applies.
            ViewQuery viewQuery = new ViewQuery(filter, selectFields, orderBy, options);
            return GetItemsAsync(listOrFolderUrl, viewQuery, viewId, pageSize, freeTextFilter, logger, cancellationToken);
        }

        /// <summary>
        /// Asynchronously retrieves a paged set of list items from a SharePoint list or folder, applying the specified query,
        /// view, and paging options.
        /// </summary>
        /// <remarks>If neither a filter nor a view ID is provided, all items in the list or folder are
        /// returned, subject to paging constraints. The returned <see cref="ListPagedResult"/> includes metadata such
        /// as the number of requests executed and provides methods for retrieving additional pages. This method is
        /// suitable for large lists, as it supports efficient paging and avoids loading all items at once.</remarks>
        /// <param name="listOrFolderUrl">The URL of the SharePoint list or folder from which to retrieve items. Cannot be null or empty.</param>
        /// <param name="viewQuery">The query object that defines filter criteria and sorting for the items to retrieve. Cannot be null.</param>
        /// <param name="viewId">An optional unique identifier of the view to use when retrieving items. If null, the default view is used.</param>
        /// <param name="pageSize">The maximum number of items to include in the result page. If not specified, the page size from the
        /// query options is used, or 50 if none is set.</param>
        /// <param name="freeTextFilter">An optional free-text filter to apply when searching for items. If null or empty, no free-text filtering is
        /// applied.</param>
        /// <param name="logger">An optional logger used to record diagnostic information about the query execution.</param>
        /// <param name="cancellationToken">An optional cancellation token that can be used to cancel the asynchronous operation.</param>
        /// <returns>A task that represents the asynchronous operation. The result contains a <see cref="ListPagedResult"/> with the
        /// retrieved items, paging information, and metadata about the query execution.</returns>
        /// <exception cref="ArgumentNullException">Thrown if listOrFolderUrl is null or empty, or if viewQuery is null.</exception>
        public async Task<ListPagedResult> GetItemsAsync(string listOrFolderUrl,
                ViewQuery viewQuery,
                Guid? viewId = null, int? pageSize = null,
                string? freeTextFilter = null,
                ILogger? logger = null, CancellationToken? cancellationToken = null)
        {
            if (string.IsNullOrWhiteSpace(listOrFolderUrl))
            {
                throw new ArgumentNullException(nameof(listOrFolderUrl));
            }
            if (viewQuery is null)
            {
                throw new ArgumentNullException(nameof(viewQuery));
            }

            // Remove trailing slash from the list URL
            listOrFolderUrl = UrlTools.TrimTrailingSlash(listOrFolderUrl);

            string sharePointRootUrl = new Uri(listOrFolderUrl).GetLeftPart(UriPartial.Authority);

            // Compute page size.
            // Explicit pageSize overrides everything, otherwise use queryOptions, otherwise use 50 as default
            pageSize = pageSize ?? viewQuery.Options?.PageSize ?? 50;

            // Fields are loaded before the query is built because the builder needs field
            // definitions to turn names in the filter, select and order criteria into query
            // markup.
            var listFields = await _listInformationProvider.GetFieldsAsync(listOrFolderUrl, logger, cancellationToken).ConfigureAwait(false);

            var viewElement = CamlViewBuilder.CreateView(listFields, viewQuery);

            // The operation takes the retry limit at construction, so changing
            // MaximumRequestAttempts affects only later calls.
            QueryWithIndexCreateDetectionOperation op = new(_clientProvider, logger, MaximumRequestAttempts);
            var queryResult = await op.QueryItemsAsync(listOrFolderUrl, pageSize.Value, viewElement, viewId, freeTextFilter, cancellationToken).ConfigureAwait(false);

            // The schema is built from the same viewQuery, so returned fields follow the custom
            // select list when one is given.
            var browsingSchema = await _listBrowsingContextSchemaProvider.GetBrowsingSchemaAsync(listOrFolderUrl, viewQuery, viewId, logger, cancellationToken).ConfigureAwait(false);

            var items = RenderListResultMapper.Map(queryResult.Items, listFields, sharePointRootUrl);

            var returnResult = queryResult.HasMorePages ? new ListPagedResult(items, browsingSchema.Fields, browsingSchema.Views, queryResult.NumberOfRequestsExecuted,
                cancelToken => GetNextPageAsync(queryResult, browsingSchema, listFields, sharePointRootUrl, cancelToken))
            :
            new ListPagedResult(items, browsingSchema.Fields, browsingSchema.Views, queryResult.NumberOfRequestsExecuted);

            cancellationToken?.ThrowIfCancellationRequested();

            return returnResult;
        }

        /// <summary>
        /// Static so later pages depend only on captured state: the previous page, schema, fields
        /// and root URL, never on provider instance fields.
        /// </summary>
        private static async Task<ListPagedResult> GetNextPageAsync(Information.RenderList.Objects.RenderListDataResultPage pageResult,
            ListBrowsingContextSchema browsingSchema,
            IReadOnlyDictionary<string, Information.Field.FieldInformation> fields,
            string sharePointRootUrl,
            CancellationToken? cancellationToken = null)
        {
            // The previous page result fetches its own continuation; schema and fields are not
            // reloaded, so pages keep the columns of the first page.
            var nextPageResult = await pageResult.GetNextPageWithCancelSupport(cancellationToken).ConfigureAwait(false);

            // Checked after the fetch, so a token cancelled during it throws here instead of
            // mapping items.
            cancellationToken?.ThrowIfCancellationRequested();

            var items = RenderListResultMapper.Map(nextPageResult.Items, fields, sharePointRootUrl);

            // Recursion builds one delegate per page until a page reports no more pages.
            return nextPageResult.HasMorePages ? new ListPagedResult(items, browsingSchema.Fields, browsingSchema.Views, nextPageResult.NumberOfRequestsExecuted,
                cancelToken => GetNextPageAsync(nextPageResult, browsingSchema, fields, sharePointRootUrl, cancelToken))
            :
            new ListPagedResult(items, browsingSchema.Fields, browsingSchema.Views, nextPageResult.NumberOfRequestsExecuted);
        }

        /// <summary>
        /// Asynchronously retrieves the browsing context schema for the specified SharePoint list or folder.
        /// </summary>
        /// <remarks>This method fetches schema information based on the specified view query and view
        /// id, allowing clients to customize the returned schema. If noCache is set to true, the method bypasses cached
        /// data and retrieves fresh information from SharePoint, which may result in increased latency but guarantees
        /// up-to-date results.</remarks>
        /// <param name="listOrFolderUrl">The absolute URL of the SharePoint list or folder for which to retrieve the schema. Cannot be null or empty.</param>
        /// <param name="viewQuery">An optional query to filter and customize the returned schema information. If null, the default view is used.</param>
        /// <param name="viewId">The unique identifier of the view to use when retrieving the schema. If null, the default view is used.</param>
        /// <param name="noCache">true to bypass cached schema data and retrieve the latest schema from the server; otherwise, false to allow
        /// returning cached results if available.</param>
        /// <param name="logger">An optional logger to use for diagnostic and error reporting during the operation.</param>
        /// <param name="cancellationToken">An optional cancellation token to observe while waiting for the operation to complete.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains a <see cref="ListBrowsingContextSchema"/> with the details of the specified list or folder.</returns>
        public Task<ListBrowsingContextSchema> GetListBrowsingContextSchemaAsync(string listOrFolderUrl,
            ViewQuery? viewQuery = null, Guid? viewId = null, bool noCache = false, ILogger? logger = null, CancellationToken? cancellationToken = null)
        {
            // Invalidation covers only the information provider's cache for this URL; the schema
            // is then rebuilt from fresh fields and views.
            if (noCache)
            {
                _listInformationProvider.InvalidateCache(listOrFolderUrl);
            }
            return _listBrowsingContextSchemaProvider.GetBrowsingSchemaAsync(listOrFolderUrl, viewQuery, viewId, logger, cancellationToken);
        }
    }
}
