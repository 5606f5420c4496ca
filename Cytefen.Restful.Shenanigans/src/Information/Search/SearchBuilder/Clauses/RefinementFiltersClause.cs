/*
 * Sends refinement filters as a nested object whose results array holds each filter string in
 * input order; null or empty collections add no key.
 */
using System.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class RefinementFiltersClause : ISearchClause
    {
        private const string RefinementFilters = "RefinementFilters";

        private const string Results = "results";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            // Listing first means a lazy sequence is enumerated only once, for both the count
            // check and the array.
            var refinementFilters = searchProperties.RefinementFilters?.ToList();
            if (refinementFilters?.Count > 0)
                requestJObject.Add(
                    new JProperty(RefinementFilters,
                        new JObject(
                            new JProperty(Results,
                                new JArray(refinementFilters)))));
        }
    }
}
