/*
 * Adds HitHighlightedMultivaluePropertyLimit to the search request JSON only when the nullable
 * limit has a value; zero counts as a value and is sent.
 */
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class HitHighlightedMultivaluePropertyLimitClause : ISearchClause
    {
        private const string HitHighlightedMultivaluePropertyLimit = "HitHighlightedMultivaluePropertyLimit";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            if (searchProperties.HitHighlightedMultivaluePropertyLimit.HasValue)
                requestJObject.Add(HitHighlightedMultivaluePropertyLimit, searchProperties.HitHighlightedMultivaluePropertyLimit.Value);
        }
    }
}
