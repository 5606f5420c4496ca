/*
 * Adds SummaryLength to the search request JSON only when the nullable value is set, so an unset
 * length leaves the key out.
 */
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class SummaryLengthClause : ISearchClause
    {
        private const string SummaryLength = "SummaryLength";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            if (searchProperties.SummaryLength.HasValue)
                requestJObject.Add(SummaryLength, searchProperties.SummaryLength.Value);
        }
    }
}
