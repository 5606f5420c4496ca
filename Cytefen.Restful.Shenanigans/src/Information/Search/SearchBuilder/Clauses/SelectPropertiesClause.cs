/*
 * Sends the selected property names as a nested object whose results array lists them in input
 * order; null or empty collections add no key.
 */
using System.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class SelectPropertiesClause : ISearchClause
    {
        private const string SelectProperties = "SelectProperties";

        private const string Results = "results";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            // ToList enumerates the sequence once, so the count check and the array use the same
            // snapshot.
            var selectProperties = searchProperties.SelectProperties?.ToList();
            if (selectProperties?.Count > 0)
                requestJObject.Add(
                    new JProperty(SelectProperties,
                        new JObject(
                            new JProperty(Results, 
                                new JArray(selectProperties)))));
        }
    }
}
