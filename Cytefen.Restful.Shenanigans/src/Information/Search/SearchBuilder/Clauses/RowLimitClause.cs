/*
 * Adds RowLimit to the search request JSON only when the nullable value is set; zero counts as set
 * and is sent.
 */
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class RowLimitClause : ISearchClause
    {
        private const string RowLimit = "RowLimit";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            if (searchProperties.RowLimit.HasValue)
                requestJObject.Add(RowLimit, searchProperties.RowLimit.Value);
        }
    }
}
