/*
 * Writes EnableNicknames into the search request JSON only when the nullable setting has a value,
 * so an explicit false is sent while null leaves the key absent.
 */
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class EnableNicknamesClause : ISearchClause
    {
        private const string EnableNicknames = "EnableNicknames";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            if (searchProperties.EnableNicknames.HasValue)
                requestJObject.Add(EnableNicknames, searchProperties.EnableNicknames.Value);
        }
    }
}
