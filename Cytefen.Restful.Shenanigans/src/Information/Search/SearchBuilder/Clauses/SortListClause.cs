/*
 * Converts each sort entry into a JSON object with its property name and a numeric direction, and
 * sends them under a results array inside SortList.
 */
using System.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class SortListClause : ISearchClause
    {
        private const string SortList = "SortList";

        private const string Results = "results";

        private const string Property = "Property";

        private const string Direction = "Direction";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            // A null properties object or sort list leaves the request unchanged.
            var sortValues = searchProperties?.SortList?.ToList();
            if (sortValues?.Count > 0)
            {
                var results = sortValues.Select(
                    p => new JObject(
                        new JProperty(Property, p.Property),
                        new JProperty(Direction, p.Order == SearchQuery.SortOrder.Descending ? 1 : 0)
                    )).ToList();

                requestJObject.Add(
                    new JProperty(SortList,
                        new JObject(
                            new JProperty(Results,
                                new JArray(results)))));
            }
        }
    }
}
