/*
 * Turns each reordering rule into a JSON object with its match value, boost and match type, and
 * sends them under a results array inside ReorderingRules.
 */
using System.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class ReorderingRulesClause : ISearchClause
    {
        private const string ReorderingRules = "ReorderingRules";

        private const string Results = "results";

        private const string MatchValue = "MatchValue";

        private const string Boost = "Boost";

        private const string MatchType = "MatchType";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            // The null-conditional on searchProperties means a null properties object adds nothing
            // here rather than throwing.
            var reorderingRules = searchProperties?.ReorderingRules?.ToList();
            if (reorderingRules?.Count > 0)
            {
                var results = reorderingRules.Select(
                    p => new JObject(
                        new JProperty(MatchValue, p.MatchValue),
                        new JProperty(Boost, p.Boost),
                        new JProperty(MatchType, (int) p.MatchType)
                    )).ToList();

                requestJObject.Add(
                    new JProperty(ReorderingRules,
                        new JObject(
                            new JProperty(Results,
                                new JArray(results)))));
            }
        }
    }
}
