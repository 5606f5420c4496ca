/*
 * Adds Timeout to the search request JSON only when the nullable value is set; zero counts as set
 * and is sent.
 */
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class TimeoutClause : ISearchClause
    {
        private const string Timeout = "Timeout";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            if (searchProperties.Timeout.HasValue)
                requestJObject.Add(Timeout, searchProperties.Timeout.Value);
        }
    }
}
