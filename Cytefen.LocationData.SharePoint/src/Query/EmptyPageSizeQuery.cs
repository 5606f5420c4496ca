/*
 * Creates a query that sets nothing but the row limit in its options, taken from the given page
 * size; every other query setting keeps its default.
 */
using Cytefen.LocationData.Query;

namespace Cytefen.LocationData.SharePoint.Query
{
    internal class EmptyPageSizeQuery
    {
        public static LocationDataQuery Create(int pageSize)
        {
            var query = new LocationDataQuery {
                Options = new QueryOptions {
                    RowLimit = pageSize
                }
            };

            return query;
        }
    }
}
