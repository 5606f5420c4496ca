using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;

namespace Cytefen.LocationData.SharePoint.Query.Builders.UserSearchBuilder
{
    /// <summary>
    /// Helper class to create a search text for fetching AD/SharePoint users by the user search service
    /// </summary>
    internal class UserSearchQueryBuilder
    {
        /// <summary>
        /// Creates the search text for the user search endpoint
        /// by mapping criteria from a <see cref="LocationDataQuery"/>
        /// </summary>
        /// <param name="query">Location data query to map criteria from</param>
        /// <returns>Search text for the user search query</returns>
        public static string CreateSearchText(LocationDataQuery query)
        {
            // Starts empty so a null query, or one without filter and free text, yields "".
            string searchText = string.Empty;

            if (query?.Filter is { })
            {
                // Only a single field criterion gives text. Combined criteria give "", and their
                // nested values are ignored.
                searchText = HandleBaseFilterCriteria(query.Filter) ?? string.Empty;
            }

            if (!string.IsNullOrWhiteSpace(query?.FreeTextFilter))
            {
                if (searchText.Length > 0)
                {
                    // A space separates the filter value from the free text, for example "smith"
                    // and "john" give "smith john".
                    searchText += " ";
                }

                searchText += query.FreeTextFilter;
            }

            return searchText;
        }

        private static string HandleBaseFilterCriteria(BaseFilterCriteria criteria)
        {
            if (criteria is FieldFilterCriteria fieldFilterCriteria)
            {
                // A value that is not a string yields null, which the caller treats as empty text.
                return fieldFilterCriteria.Value as string;
            }

            return string.Empty;
        }
    }
}
