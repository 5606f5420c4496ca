/*
 * Holds one leaf condition for a filter tree: a field, a FilterOperator and an untyped value to
 * compare against, all fixed when it is built.
 */
using Cytefen.LocationData.Abstraction.Schema.Information;

namespace Cytefen.LocationData.Query.Criteria
{
    public class FieldFilterCriteria : BaseFilterCriteria
    {
        public readonly IField Field;
        public readonly FilterOperator FilterOperator;
        public readonly object Value;

        public FieldFilterCriteria(IField field, FilterOperator filterOperator, object value)
        {
            Field = field;
            FilterOperator = filterOperator;
            Value = value;
        }
    }
}
