/*
 * Adds the CollapseSpecification string to the request JSON, but skips null, empty and
 * whitespace-only values so no blank key is sent. A value such as a single space is therefore
 * never written.
 */
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;
using Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses;

class CollapseSpecificationClause : ISearchClause
{
    const string CollapseSpecification = "CollapseSpecification";

    public void HandleClause([NotNull] SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
    {
        if (!string.IsNullOrWhiteSpace(searchProperties.CollapseSpecification))
        {
            requestJObject.Add(CollapseSpecification, searchProperties.CollapseSpecification ?? "");
        }
    }
}
