/*
 * Copies BypassResultTypes into the search request JSON as a boolean only when the query
 * properties set it. Null leaves the key out, and JObject.Add throws if the key is already
 * present.
 */
using Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses;

class BypassResultTypesClause : ISearchClause
{
    const string BypassResultTypes = "BypassResultTypes";

    public void HandleClause([NotNull] SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
    {
        if (searchProperties.BypassResultTypes.HasValue)
        {
            requestJObject.Add(BypassResultTypes, searchProperties.BypassResultTypes.Value);
        }
    }
}
