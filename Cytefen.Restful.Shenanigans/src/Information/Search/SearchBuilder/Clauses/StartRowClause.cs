/*
 * Adds StartRow to the search request JSON only when the nullable value is set; zero counts as set
 * and is sent.
 */
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class StartRowClause : ISearchClause
    {
        private const string StartRow = "StartRow";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            if (searchProperties.StartRow.HasValue)
                requestJObject.Add(StartRow, searchProperties.StartRow.Value);
        }
    }
}
