/*
 * Writes EnableStemming into the search request JSON only when the nullable setting has a value,
 * so an explicit false is sent while null leaves the key absent.
 */
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class EnableStemmingClause : ISearchClause
    {
        private const string EnableStemming = "EnableStemming";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            if (searchProperties.EnableStemming.HasValue)
                requestJObject.Add(EnableStemming, searchProperties.EnableStemming.Value);
        }
    }
}
