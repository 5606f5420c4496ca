/*
 * HandleClause receives the query properties and the request JObject and returns nothing, so any
 * result has to be written into those arguments.
 */
using Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses;

internal interface ISearchClause
{
    void HandleClause(SearchQueryProperties searchProperties, JObject requestJObject);
}
