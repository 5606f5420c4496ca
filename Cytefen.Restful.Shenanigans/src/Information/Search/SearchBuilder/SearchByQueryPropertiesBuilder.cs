/*
 * Builds the JSON body of a search REST request from query properties and optional paging values.
 * Build first creates an object with a metadata type name nested under a "request" key. It then
 * passes that inner object to each clause handler in list order, and each handler adds its own
 * keys when its property is set. RowLimit and StartRow are appended last. The whole object is
 * returned as indented JSON text.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;
using Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses;
using Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder;

class SearchByQueryPropertiesBuilder
{
    /// <summary>
    /// Handlers run in this order, so the list fixes the order of keys in the output. JObject.Add
    /// throws on a duplicate name, so no two handlers may write the same key.
    /// </summary>
    [NotNull]
    static readonly IReadOnlyList<ISearchClause> ClauseHandlers =
        [
            new FreeTextSearchClause(),
            new SelectPropertiesClause(),
            new RefinerClause(),
            new TrimDuplicateClause(),
            new SortListClause(),
            new RefinementFiltersClause(),
            new CultureClause(),
            new EnableOrderingHitHighlightedPropertyClause(),
            new EnableStemmingClause(),
            new TimeoutClause(),
            new SummaryLengthClause(),
            new EnableSortingClause(),
            new MaxSnippetLengthClause(),
            new DesiredSnippetLengthClause(),
            new EnableInterleavingClause(),
            new EnableNicknamesClause(),
            new EnablePhoneticClause(),
            new BypassResultTypesClause(),
            new HitHighlightedMultivaluePropertyLimitClause(),
            new HitHighlightedPropertiesClause(),
            new HiddenConstraintsClause(),
            new ReorderingRulesClause(),
            new CollapseSpecificationClause()
        ];

    public static string? Build([NotNull] SearchQueryProperties searchProperties, int? startRow, int? rowLimit)
    {
        JObject requestObject = CreateRequestObject();

        AppendSearchClauses(searchProperties, requestObject);
        HandlePagingClauses(requestObject, startRow, rowLimit);

        return requestObject.ToString();
    }

    private static class Names
    {
        [NotNull]
        public static string Type = "Microsoft.Office.Server.Search.REST.SearchRequest";
        [NotNull]
        public static string Request = "request";
        [NotNull]
        public static string RowLimit = "RowLimit";
        [NotNull]
        public static string StartRow = "StartRow";
    }

    /// <summary>
    /// Produces {"request":{"__metadata":{"type":...}}}. The nested anonymous object becomes a
    /// JObject, which is what the later lookups under Names.Request cast the "request" value to.
    /// </summary>
    private static JObject CreateRequestObject() =>
        JObject.FromObject(new { request = new { __metadata = new { type = Names.Type } } });

    private static void AppendSearchClauses([NotNull] SearchQueryProperties searchProperties, [NotNull] JObject requestObject)
    {
        JToken? requestToken = requestObject[Names.Request];
        JObject? requestJObject = requestToken as JObject;

        foreach (ISearchClause searchClauses in ClauseHandlers)
        {
            searchClauses.HandleClause(searchProperties, requestJObject);
        }
    }

    /// <summary>
    /// Paging keys go in after all clause keys. Null arguments are skipped, so startRow 10 with
    /// rowLimit null adds only "StartRow": 10.
    /// </summary>
    private static void HandlePagingClauses([NotNull] JObject requestObject, int? startRow, int? rowLimit)
    {
        JToken? requestToken = requestObject[Names.Request];
        JObject? requestJObject = requestToken as JObject;

        if (rowLimit != null)
        {
            requestJObject?.Add(Names.RowLimit, rowLimit.Value);
        }

        if (startRow != null)
        {
            requestJObject?.Add(Names.StartRow, startRow.Value);
        }
    }
}
