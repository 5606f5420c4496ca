/*
 * Supplies the distinct values of a field for a search. It first uses refiner data already
 * returned with an earlier result and otherwise runs a search that requests only that field as a
 * refiner. Answers are cached per field name in a concurrent dictionary seeded from the
 * constructor's refinerData, so repeat requests for a field reuse the first answer. The follow-up
 * search copies the stored query's filter, free text, ordering, page size and duplicate trimming,
 * so the refiner values come from the same result set.
 */
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Browsing.Objects;
using Cytefen.Restful.Shenanigans.Browsing.Search.Mapping;
using Cytefen.Restful.Shenanigans.Browsing.Search.Query.Builders.SearchBuilder;
using Cytefen.Restful.Shenanigans.Information.Search;
using Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;
using Cytefen.HttpClients;
using JetBrains.Annotations;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cytefen.Restful.Shenanigans.Browsing.Search.Operations
{
    internal class DistinctSearchValueProvider
    {
        [NotNull] private readonly CytefenHttpClientProvider _clientProvider;
        [NotNull] private readonly string _webUrl;

#nullable enable
        [CanBeNull] private readonly SearchQuery? _searchQuery;
        [NotNull] private readonly ILogger _logger;
#nullable restore

        /// <summary>
        /// Cache keyed by field name. Its lists are the same instances passed in through
        /// refinerData or returned by the mapper, not copies.
        /// </summary>
        [NotNull]
        private readonly ConcurrentDictionary<string, System.Collections.Generic.List<DistinctValue>>
            _refinersInSearchResult = new ConcurrentDictionary<string, System.Collections.Generic.List<DistinctValue>>();

#nullable enable
        public DistinctSearchValueProvider(
            CytefenHttpClientProvider clientProvider,
            string webUrl, 
            SearchQuery? searchQuery, 
            Dictionary<string, List<DistinctValue>>? refinerData = null, 
            ILogger? logger = null)
        {
            _clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
            if (string.IsNullOrWhiteSpace(webUrl)) throw new ArgumentNullException(nameof(webUrl));
            _webUrl = webUrl;
            _searchQuery = searchQuery;
            _logger = logger ?? new NullLogger();
            // Without refiner data the cache starts empty, and each field triggers a search on its
            // first request.
            if (refinerData == null) return;
            foreach (var key in refinerData.Keys)
            {
                _refinersInSearchResult.TryAdd(key, refinerData[key]);
            }
        }
#nullable restore

        /// <summary>
        /// Returns the cached list when one exists. Otherwise it searches, caches a non-null answer
        /// and returns it, or returns an empty list. A null answer is not cached, so that field is
        /// searched again on the next call.
        /// </summary>
        public async Task<IReadOnlyList<DistinctValue>> GetValuesAsync(string fieldName, CancellationToken? cancellationToken)
        {
            if (_refinersInSearchResult.ContainsKey(fieldName))
            {
                return _refinersInSearchResult[fieldName];
            }

            var valuesFromSearch = await GetValuesBySearchAsync(fieldName);
            if (valuesFromSearch != null)
            {
                _refinersInSearchResult.TryAdd(fieldName, valuesFromSearch);
            }

            return valuesFromSearch ?? new List<DistinctValue>();
        }

        /// <summary>
        /// Builds a query that selects and refines only fieldName and reuses the stored query's
        /// other settings; with no stored query, those settings are null.
        /// </summary>
        private async Task<System.Collections.Generic.List<DistinctValue>?> GetValuesBySearchAsync(string fieldName)
        {
            SearchQueryProperties searchQueryProperties;

            var searchQuery = new SearchQuery
            {
                Filter = _searchQuery?.Filter,
                FreeTextFilter = _searchQuery?.FreeTextFilter,
                OrderBy = _searchQuery?.OrderBy,
                PageSize = _searchQuery?.PageSize,
                TrimDuplicates = _searchQuery?.TrimDuplicates,
                SelectFields = new []{fieldName},
                SelectRefiners = new []{fieldName}
            };
            searchQueryProperties = SearchQueryBuilder.CreatePagedSearchExpression(searchQuery);

           
            var searchOperationProvider = new SearchOperationProvider(_clientProvider, _webUrl, _logger);
            // Maps the raw response with no select fields, because only its refiner part is used.
            var mapped = SearchResultMapper.Map((await searchOperationProvider.SearchPaged(searchQueryProperties).ConfigureAwait(false)).QueryResult);

            // Since fieldName is the only refiner requested, the first list is taken as its
            // values; this is null when the response has no refiners.
            return mapped.RefinerData.Values.FirstOrDefault();
        }
    }
}
