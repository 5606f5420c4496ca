/*
 * Puts a whole RefinerEntryCollection into a filter tree with one RefinerOperator. It keeps the
 * collection reference it is given, so later edits to that collection show through here.
 */
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.Abstraction.Schema.Information;

namespace Cytefen.LocationData.Query.Refiner
{
    public class RefinerEntryCollectionCriteria : BaseFilterCriteria
    {
        public readonly RefinerEntryCollection RefinerCollection;
        public readonly RefinerOperator FilterOperator;

        public RefinerEntryCollectionCriteria(RefinerEntryCollection refinerCollection, RefinerOperator filterOperator)
        {
            RefinerCollection = refinerCollection;
            FilterOperator = filterOperator;
        }
    }
}
