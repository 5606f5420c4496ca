/*
 * Copies the nullable EnableOrderingHitHighlightedProperty flag into the search request JSON under
 * the same name, adding the key only when the flag has a value, true or false.
 */
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchBuilder.Clauses
{
    internal class EnableOrderingHitHighlightedPropertyClause : ISearchClause
    {
        private const string EnableOrderingHitHighlightedProperty = "EnableOrderingHitHighlightedProperty";

        public void HandleClause([NotNull] SearchQuery.SearchQueryProperties searchProperties, [NotNull] JObject requestJObject)
        {
            if (searchProperties.EnableOrderingHitHighlightedProperty.HasValue)
                requestJObject.Add(EnableOrderingHitHighlightedProperty, searchProperties.EnableOrderingHitHighlightedProperty.Value);
        }
    }
}
