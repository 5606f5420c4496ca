/*
 * Adds an EnableInterleaving flag to the search request JSON only when the query properties hold a
 * value, so both true and false are sent but unset is omitted.
 */
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class EnableInterleavingClause : ISearchClause
    {
        private const string EnableInterleaving = "EnableInterleaving";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            if (searchProperties.EnableInterleaving.HasValue)
                requestJObject.Add(EnableInterleaving, searchProperties.EnableInterleaving.Value);
        }
    }
}
