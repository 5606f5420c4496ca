/*
 * Holds a leaf condition shaped like FieldFilterCriteria, but as its own type, so code walking the
 * criteria tree can tell the two apart by type.
 */
using Cytefen.LocationData.Abstraction.Schema.Information;

namespace Cytefen.LocationData.Query.Criteria
{
    public class LookupFieldFilterCriteria : BaseFilterCriteria
    {
        public readonly IField Field;
        public readonly FilterOperator FilterOperator;
        public readonly object Value;

        public LookupFieldFilterCriteria(IField field, FilterOperator filterOperator, object value)
        {
            Field = field;
            FilterOperator = filterOperator;
            Value = value;
        }
    }
}
