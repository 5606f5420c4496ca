/*
 * Sends the nullable setting under the plural key TrimDuplicates only when it has a value, so an
 * explicit false is included.
 */
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class TrimDuplicateClause : ISearchClause
    {
        private const string TrimDuplicates = "TrimDuplicates";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            if (searchProperties.TrimDuplicates.HasValue)
                requestJObject.Add(TrimDuplicates, searchProperties.TrimDuplicates.Value);
        }
    }
}
