/*
 * Writes the query culture to the request JSON as its integer LCID, for example 1033 for en-US. A
 * null culture adds nothing.
 */
using Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses;

class CultureClause : ISearchClause
{
    const string Culture = "Culture";

    public void HandleClause([NotNull] SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
    {
        if (searchProperties.Culture != null)
        {
            requestJObject.Add(Culture, searchProperties.Culture.LCID);
        }
    }
}
