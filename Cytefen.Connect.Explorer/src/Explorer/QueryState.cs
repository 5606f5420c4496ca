/*
 * Two states that tell the search mode apart from the query mode.
 */
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;

namespace Cytefen.Connect.Explorer
{
    internal enum QueryState
    {
        Search,
        Query,
    }
}
