/*
 * Joins the refiner names into one comma-separated string, so Author and FileType become
 * Author,FileType; null or empty collections add no key.
 */
using System.Linq;
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class RefinerClause : ISearchClause
    {
        private const string Refiners = "Refiners";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            var refiners = searchProperties.Refiners?.ToList();
            if (refiners?.Count > 0)
                requestJObject.Add(Refiners, string.Join(",", refiners));
        }
    }
}
