using System;
using System.Collections.Generic;
using System.Linq;
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.Query.Builders.SearchBuilder.SharePoint;
using Cytefen.LocationData.SharePoint.Schema.Search;
using Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;

namespace Cytefen.LocationData.SharePoint.Query.Builders.SearchBuilder
{
    /// <summary>
    /// Turns a location data query, with its search view, into the properties of a search request:
    /// query text limited to the scope, selected and sorted properties, refiners and refinement
    /// filters.
    /// </summary>
    internal class SearchQueryBuilder
    {
        /// <summary>
        /// Read from every row to work out its location (see SearchResultRow), so they are always
        /// selected.
        /// </summary>
        public static readonly string[] RequiredFields =
        {
            "Path", "DefaultEncodingURL", "SPSiteUrl", "SPWebUrl", "ListUrl", "contentclass", "ContentTypeId", "ListItemID"
        };

        private const int DefaultRowLimit = 50;

        public static SearchQueryProperties CreatePagedSearchExpression(LocationDataQuery query, IScope scope)
        {
            query = query ?? new LocationDataQuery();
            var view = query.Options?.View as SharePointSearchView;

            var properties = new SearchQueryProperties
            {
                QueryText = CreateQueryText(query.FreeTextFilter, scope),
                StartRow = 0,
                RowLimit = query.Options?.RowLimit ?? view?.RowLimit ?? DefaultRowLimit,
                SelectProperties = CreateSelectFieldList(query, view),
                SortList = CreateSortList(query),
                Refiners = CreateRefinerList(query, view),
                TrimDuplicates = view?.TrimDuplicates
            };

            // The view's own filter and the query's filter both apply; each is one refinement
            // filter, which the search service ANDs.
            var filters = new[] { view?.Filter, query.Filter }
                .Where(f => f != null)
                .Select(RefinementFilterBuilder.BuildFilterExpression)
                .Where(f => !string.IsNullOrEmpty(f))
                .ToList();
            if (filters.Count > 0)
                properties.RefinementFilters = filters;

            return properties;
        }

        /// <summary>
        /// Blank free text searches everything ("*"). A container scope limits the search to the
        /// container's URL and everything below it.
        /// </summary>
        internal static string CreateQueryText(string freeText, IScope scope)
        {
            var text = string.IsNullOrWhiteSpace(freeText) ? "*" : freeText.Trim();

            var scopeUrl = ((scope as IContainerLocation)?.LocationInformation as SharePointLocationInformation)?.LocationUrl;
            if (!string.IsNullOrWhiteSpace(scopeUrl))
                text += $" Path:\"{scopeUrl.TrimEnd('/')}\"";

            return text;
        }

        /// <summary>
        /// The query's select list, or else the view's fields, plus the required fields; only
        /// retrievable properties are asked for and each name is asked once.
        /// </summary>
        private static IReadOnlyList<string> CreateSelectFieldList(LocationDataQuery query, SharePointSearchView view)
        {
            var fields = query.Select?.Select(s => s.Field) ?? view?.Fields ?? Enumerable.Empty<IField>();

            var names = fields
                .Where(f => !(f is SharePointSearchField searchField) || searchField.Retrievable)
                .Select(f => f.InternalName)
                .Where(n => !string.IsNullOrWhiteSpace(n));

            return RequiredFields.Concat(names).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        private static IReadOnlyList<SortValue> CreateSortList(LocationDataQuery query)
        {
            return query.OrderBy?.Select(o => new SortValue
            {
                Property = o.Field.InternalName,
                Order = o.Order == Cytefen.LocationData.Query.SortOrder.Desc ? Restful.Shenanigans.Information.Search.SearchQuery.SortOrder.Descending : Restful.Shenanigans.Information.Search.SearchQuery.SortOrder.Ascending
            }).ToList();
        }

        /// <summary>
        /// The query's refiners, or else the view's refiners that the search service computes
        /// (those without a TypeAsString; typed ones are built from the view itself).
        /// </summary>
        private static IReadOnlyList<string> CreateRefinerList(LocationDataQuery query, SharePointSearchView view)
        {
            if (query.Refiners != null)
                return query.Refiners.Select(r => r.Field.InternalName).ToList();

            return view?.Refiners?
                .Where(r => string.IsNullOrWhiteSpace(r.TypeAsString))
                .Select(r => r.Name)
                .ToList();
        }
    }
}
