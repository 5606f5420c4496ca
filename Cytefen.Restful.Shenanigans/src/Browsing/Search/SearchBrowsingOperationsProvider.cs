/*
 * Runs paged searches against one site through a client provider and returns the rows together
 * with a field schema. GetItemsAsync builds request properties with SearchQueryBuilder, posts the
 * first page through SearchOperationProvider and maps the rows. It then asks the schema provider
 * for a schema over the selected fields, backed by a DistinctSearchValueProvider that holds the
 * query and the page's refiner data. When more pages exist, each result carries a delegate that
 * calls GetNextPageAsync, which chains the following page the same way. Instances can be shared
 * per client provider through a static cache with a 24-hour lifetime.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Browsing.Interfaces;
using Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;
using Cytefen.Restful.Shenanigans.Information.Search.SearchResult;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Search;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Search.Mapping;
using Cytefen.Restful.Shenanigans.Browsing.Search.Models;
using Cytefen.Restful.Shenanigans.Browsing.Search.Objects;
using Cytefen.Restful.Shenanigans.Browsing.Search.Operations;
using Cytefen.Restful.Shenanigans.Browsing.Search.Query.Builders.SearchBuilder;
using Cytefen.Restful.Shenanigans.Browsing.Search.Schema;
using Cytefen.Restful.Shenanigans.Tools;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.Search
{
    public class SearchBrowsingOperationsProvider
    {
        public String SiteUrl
        {
            get => _siteUrl;
            // Null, empty or whitespace values throw ArgumentNullException, so the constructor
            // fails when the client provider's BaseUrl is blank.
            set
            {
                if(String.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentNullException(nameof(SiteUrl));
                }

                _siteUrl = value;
            }
        }

        /// <summary>
        /// Returns one instance per client provider object from the static cache. An entry expires
        /// 24 hours after it is created, and the next call then builds a new instance with a fresh
        /// schema provider, so custom fields imported on the expired instance do not carry over.
        /// </summary>
        [NotNull]
        public static SearchBrowsingOperationsProvider GetOrCreateSearchBrowsingOperationsProviderExtendedForCytefenHttpClientProvider([NotNull] CytefenHttpClientProvider cytefenHttpClientProvider)
        {
            if (cytefenHttpClientProvider == null) throw new ArgumentNullException(nameof(cytefenHttpClientProvider));

            return PerCytefenHttpClientProviderInstanceCache.GetOrAdd(cytefenHttpClientProvider, ce =>
            {
                ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                return new SearchBrowsingOperationsProvider(cytefenHttpClientProvider);
            });
        }

        public SearchBrowsingOperationsProvider(CytefenHttpClientProvider clientProvider)
        {
            _clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
            _searchContextSchemaProvider = new SearchContextSchemaProvider();
            SiteUrl = clientProvider.BaseUrl;
        }

        /// <summary>
        /// The fields go into this instance's schema provider, so they affect schemas built by
        /// later GetItemsAsync calls on the same instance.
        /// </summary>
        public void ImportCustomSearchFields(Dictionary<string, Models.CustomSharePointSearchFieldSchema> fields)
        {
            _searchContextSchemaProvider.ImportCustomSearchFields(fields);
        }

        /// <summary>
        /// Packs the loose arguments into a SearchQuery. Every argument is optional, so a bare call
        /// searches with no filter and the default page size of 100.
        /// </summary>
        public Task<SearchPagedResult> GetItemsAsync(BaseFilterCriteria filter = null, IReadOnlyList<string> selectFields = null, IReadOnlyList<OrderByCriteria> orderBy = null, IReadOnlyList<string> selectRefiners = null, string freeTextFilter = null, int? pageSize = null, ILogger logger = null, CancellationToken? cancellationToken = null)
        {
            Query.Builders.SearchBuilder.SearchQuery searchQuery = new Query.Builders.SearchBuilder.SearchQuery
            {
                Filter = filter,
                OrderBy = orderBy,
                SelectFields = selectFields,
                SelectRefiners = selectRefiners,
                FreeTextFilter = freeTextFilter,
                PageSize = pageSize
            };

            return GetItemsAsync(searchQuery, logger, cancellationToken);
        }

        public async Task<SearchPagedResult> GetItemsAsync([NotNull] Query.Builders.SearchBuilder.SearchQuery searchQuery, ILogger logger = null, CancellationToken? cancellationToken = null)
        {
            if (searchQuery == null) throw new ArgumentNullException(nameof(searchQuery));

            SearchQueryProperties searchQueryProperties = SearchQueryBuilder.CreatePagedSearchExpression(searchQuery);
            // The select list is built again here because the schema lookup takes field names,
            // including the appended Title, rather than the built properties.
            IReadOnlyList<string> selectFields = SearchQueryBuilder.CreateSelectFieldList(searchQuery);

            SearchOperationProvider searchOperationProvider = new SearchOperationProvider(_clientProvider, SiteUrl, logger);
            PostQueryResultPage pageResult = await searchOperationProvider.SearchPaged(searchQueryProperties).ConfigureAwait(false);

            SearchResultData resultList = SearchResultMapper.Map(pageResult.QueryResult, null);

            // The distinct-value provider receives the original query and the refiner data from
            // this first page only.
            DistinctSearchValueProvider distinctSearchValueProvider = new DistinctSearchValueProvider(_clientProvider, SiteUrl, searchQuery, resultList.RefinerData, logger);
            Dictionary<string, IBrowsingField> fieldsSchema = _searchContextSchemaProvider.GetSearchFieldsSchema(selectFields, distinctSearchValueProvider);
            
            // The next-page delegate captures pageResult and fieldsSchema, so later pages reuse
            // this schema instead of building a new one.
            SearchPagedResult browsePagedResult = pageResult.HasMorePages
                ? new SearchPagedResult(resultList.Items, fieldsSchema, (cancelToken) => GetNextPageAsync(pageResult, fieldsSchema, cancelToken))
                : new SearchPagedResult(resultList.Items, fieldsSchema, null);

            // The token is not passed to SearchPaged and is checked only here. A cancellation
            // requested during the request therefore surfaces as OperationCanceledException after
            // the page has been fetched and mapped.
            cancellationToken?.ThrowIfCancellationRequested();
            return browsePagedResult;
        }

        /// <summary>
        /// Fetches the page after pageResult and wraps it the same way. Because each delegate
        /// captures nextPageResult, every result links to the one after it until HasMorePages is
        /// false, where the delegate is null.
        /// </summary>
        private static async Task<SearchPagedResult> GetNextPageAsync(PostQueryResultPage pageResult, Dictionary<string, IBrowsingField> fields, CancellationToken? cancellationToken = null)
        {
            PostQueryResultPage nextPageResult = await pageResult.GetNextPageWithCancelSupport(cancellationToken).ConfigureAwait(false);
            cancellationToken?.ThrowIfCancellationRequested();
            
            SearchResultData resultList = SearchResultMapper.Map(nextPageResult.QueryResult, null); 
            
            return nextPageResult.HasMorePages
                ? new SearchPagedResult(resultList.Items, fields, (cancelToken) => GetNextPageAsync(nextPageResult, fields, cancelToken))
                : new SearchPagedResult(resultList.Items, fields, null);
        }

        /// <summary>
        /// Static, so every instance and thread shares it. Entries are keyed by the client provider
        /// object passed to the factory method.
        /// </summary>
        [NotNull]
        private static readonly IAppCache PerCytefenHttpClientProviderInstanceCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24);
        [NotNull]
        private readonly CytefenHttpClientProvider _clientProvider;
        private string _siteUrl;
        [NotNull]
        private readonly SearchContextSchemaProvider _searchContextSchemaProvider;
    }
}
