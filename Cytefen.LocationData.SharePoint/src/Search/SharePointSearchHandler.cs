/*
 * Runs a query against the SharePoint search service and turns each result page into a paged
 * result of items and refiners. Search takes the location from a container scope, or else from the
 * base address of a client from the HTTP client provider, and then calls SearchPaged. SearchPaged
 * builds the query properties for the first page only, fetches a page, loads the search fields,
 * maps rows to items through SharePointSearchItemFactory and merges view-defined refiners with
 * returned ones. When more pages exist, the result carries a GetNextPage delegate that calls
 * SearchPaged again with the same query, scope and properties plus the current page.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.LocationData.Abstraction;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Query;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.LocationInfo.Extensions;
using Cytefen.LocationData.SharePoint.Query.Builders.SearchBuilder;
using Cytefen.LocationData.SharePoint.Schema;
using Cytefen.LocationData.SharePoint.Schema.Search;
using Cytefen.LocationData.SharePoint.Search.Refiners;
using Cytefen.LocationData.SharePoint.Tools;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Search;
using Cytefen.Restful.Shenanigans.Information.Search.Result;
using SearchQuery = Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;
using SearchResult = Cytefen.Restful.Shenanigans.Information.Search.SearchResult;

namespace Cytefen.LocationData.SharePoint.Search
{
    public class SharePointSearchHandler : ISearchHandler
    {
        private readonly CytefenHttpClientProvider _httpClientProvider;
        private readonly ILogger _logger;
        private readonly SharePointSchemaProvider _schemaProvider;

        internal SharePointSearchHandler(CytefenHttpClientProvider httpClientProvider, ILogger logger, SharePointSchemaProvider schemaProvider)
        {
            _httpClientProvider = httpClientProvider;
            _logger = logger;
            _schemaProvider = schemaProvider;
        }

        /// <summary>
        /// currentPage and searchProperties travel as a pair: both are null on the first call and
        /// both are set by GetNextPage later, so the properties built once are reused for every
        /// following page.
        /// </summary>
        private async Task<IPagedSearchResult> SearchPaged(LocationDataQuery query, SharePointLocationInformation information, IScope scope = null, SearchResult.PostQueryResultPage currentPage = null,
            SearchQuery.SearchQueryProperties searchProperties = null)
        {
            // The authority is only used when a new search operation starts, that is, on the first
            // page.
            var authority = UrlHelperMethods.GetAuthority(information.LocationUrl);
            if (currentPage == null)
            {
                searchProperties = SearchQueryBuilder.CreatePagedSearchExpression(query, scope);
            }

            var page = currentPage == null
                ? await new SearchOperationProvider(_httpClientProvider, authority, _logger).SearchPaged(searchProperties).ConfigureAwait(false)
                : await currentPage.GetNextPage().ConfigureAwait(false);
            // Search fields are loaded again for every page; they fill item field values and
            // supply the field for each returned refiner by name.
            var fields = await _schemaProvider.GetSearchFields().ConfigureAwait(false);

            IPagedSearchResult Result()
            {
                var returnResult = new PagedSharePointSearchResult();
                // TotalAmount falls back to 0 when the page has no relevant results.
                returnResult.TotalAmount = page.QueryResult.PrimaryQueryResult?.RelevantResults?.TotalRows ?? 0;

                // Items stays unset when there are no rows. Rows whose location type can't be
                // determined are logged as warnings, mapped to null and filtered out, so Items can
                // hold fewer entries than Rows.
                if (page.QueryResult.PrimaryQueryResult?.RelevantResults?.Rows?.Count > 0) returnResult.Items = page.QueryResult.PrimaryQueryResult.RelevantResults.Rows.Select(sourceItem =>
                    {
                        var searchResultRow = new SearchResultRow(sourceItem);
                        var searchLocationInformation = searchResultRow.CreateNewBySearchInformation();

                        if (searchLocationInformation == null || searchLocationInformation.LocationType == SharePointLocationType.Unknown)
                        {
                            _logger.Log("Unable to determine search item type", Severity.Warning);
                            return (ISearchItem)null;
                        }

                        // The factory throws NotSupportedException for any location type it does
                        // not map, and that exception ends the whole page.
                        var item = SharePointSearchItemFactory.CreateHandlerItem(this, searchLocationInformation);

                        item.SourceItem = searchResultRow;
                        item.CreateFieldValueCollection(fields);

                        return item;
                    }).Where(p => p != null).ToList();

                // Refiners are later sorted by their position in refinerOrder; a name that is
                // missing gets -1 from FindIndex and sorts first, and OrderBy is stable, so order
                // [A, B] with refiners [B, X, A] gives [X, A, B].
                var refiners = new List<IRefinerEntry>();
                returnResult.Refiners = refiners;
                var refinerOrder = new List<string>();
                if (query.Options?.View is SharePointSearchView searchView)
                {
                    // View refiners without a type are left out of the list but still keep their
                    // place in the order.
                    refiners.AddRange(searchView.Refiners.Where(r => !string.IsNullOrWhiteSpace(r.TypeAsString))
                        .Select(r => SearchRefinerEntry.CreateFromRefinerDefinition(r, fields)));
                    refinerOrder = searchView.Refiners.Select(r => r.Name).ToList();
                }

                if (page.QueryResult.PrimaryQueryResult?.RefinementResults?.Refiners?.Count > 0)
                {
                    refiners.AddRange(page.QueryResult.PrimaryQueryResult.RefinementResults.Refiners.Values.Select(refiner =>
                        new SearchRefinerEntry(refiner, fields[refiner.Name])));

                    // Without an order from a view, the refiner names requested in the query
                    // properties set the order.
                    if (refinerOrder.Count == 0 && searchProperties?.Refiners?.Count() > 0) refinerOrder = searchProperties?.Refiners?.ToList();
                }

                //Custom order should be set on search view's refiners. Some of those refiners could be sourced from managed properties.
                if (refinerOrder.Count > 0)
                    returnResult.Refiners = returnResult.Refiners.OrderBy(b => refinerOrder.FindIndex(a => a == b.Name)).ToList();

                // The delegate holds this page and the same searchProperties, so the next call
                // skips query building and asks this page for the one after it; without more
                // pages, GetNextPage stays unset.
                if (page.HasMorePages) returnResult.GetNextPage = () => SearchPaged(query, information, scope, page, searchProperties);

                return returnResult;
            }

            return Result();
        }


        public async Task<IPagedSearchResult> Search(IQuery query, IScope scope = null)
        {
            if (!(query is LocationDataQuery)) throw new ArgumentException($"Query not supported {query.GetType()}");

            SharePointLocationInformation information = null;

            // Only a container scope with SharePoint location information fixes the search
            // location, but any scope is still passed on to query building.
            if (scope is IContainerLocation location)
                if (location.LocationInformation is SharePointLocationInformation sharePointInformation)
                    information = sharePointInformation;

            // Otherwise the location is the absolute base URI of a client from the HTTP client
            // provider.
            if (information == null)
                information = new SharePointLocationInformation((await _httpClientProvider.GetCytefenHttpClientAsync(string.Empty).ConfigureAwait(false))
                    .BaseUri.AbsoluteUri);

            return await SearchPaged((LocationDataQuery)query, information, scope).ConfigureAwait(false);
        }
    }
}
