/*
 * Writes EnableSorting into the search request JSON only when the nullable setting has a value, so
 * an explicit false is sent while null leaves the key absent.
 */
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class EnableSortingClause : ISearchClause
    {
        private const string EnableSorting = "EnableSorting";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            if (searchProperties.EnableSorting.HasValue)
                requestJObject.Add(EnableSorting, searchProperties.EnableSorting.Value);
        }
    }
}
