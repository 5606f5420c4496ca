/*
 * Sends the hit-highlighted property names as a nested object whose results array lists them,
 * skipping null or empty collections.
 */
using System.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class HitHighlightedPropertiesClause : ISearchClause
    {
        private const string HitHighlightedProperties = "HitHighlightedProperties";

        private const string Results = "results";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            // ToList reads the sequence once, so the count check and the array use the same items;
            // for Title and Body the JSON is HitHighlightedProperties: {results: [Title, Body]}.
            var hitHighlightedProperties = searchProperties.HitHighlightedProperties?.ToList();
            if (hitHighlightedProperties?.Count > 0)
                requestJObject.Add(
                    new JProperty(HitHighlightedProperties,
                        new JObject(
                            new JProperty(Results,
                                new JArray(hitHighlightedProperties)))));
        }
    }
}
