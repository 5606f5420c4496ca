using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class MaxSnippetLengthClause : ISearchClause
    {
        private const string MaxSnippetLength = "MaxSnippetLength";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            if (searchProperties.MaxSnippetLength.HasValue)
                requestJObject.Add(MaxSnippetLength, searchProperties.MaxSnippetLength.Value);
        }
    }
}
