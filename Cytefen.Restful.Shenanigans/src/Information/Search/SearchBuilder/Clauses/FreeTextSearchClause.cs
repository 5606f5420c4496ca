/*
 * Sends the query text under the key Querytext, skipping null, empty and whitespace-only text, so
 * a blank query adds nothing to the request.
 */
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class FreeTextSearchClause : ISearchClause
    {
        private const string Querytext = "Querytext";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            if (!string.IsNullOrWhiteSpace(searchProperties.QueryText))
                requestJObject.Add(Querytext, searchProperties.QueryText);
        }
    }
}
