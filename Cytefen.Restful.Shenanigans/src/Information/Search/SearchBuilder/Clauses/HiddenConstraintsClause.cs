/*
 * Copies HiddenConstraints into the search request JSON as a plain string, skipping null, empty
 * and whitespace-only values, so blank constraints add no key.
 */
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class HiddenConstraintsClause : ISearchClause
    {
        private const string HiddenConstraints = "HiddenConstraints";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            if (!string.IsNullOrWhiteSpace(searchProperties.HiddenConstraints))
                requestJObject.Add(HiddenConstraints, searchProperties.HiddenConstraints);
        }
    }
}
