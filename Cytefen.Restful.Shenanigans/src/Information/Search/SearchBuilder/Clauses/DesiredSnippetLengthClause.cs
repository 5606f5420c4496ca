/*
 * Adds a DesiredSnippetLength number to the search request JSON only when the query properties
 * hold a value; when it is unset, the key is left out entirely.
 */
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class DesiredSnippetLengthClause : ISearchClause
    {
        private const string DesiredSnippetLength = "DesiredSnippetLength";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            if (searchProperties.DesiredSnippetLength.HasValue)
                requestJObject.Add(DesiredSnippetLength, searchProperties.DesiredSnippetLength.Value);
        }
    }
}
