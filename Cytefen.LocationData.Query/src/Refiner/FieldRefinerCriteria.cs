/*
 * Describes a refiner condition on one field, given either as an IRefinerValue or as a raw object,
 * with or without a RefinerOperator.
 */
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Search;

namespace Cytefen.LocationData.Query.Refiner
{
    public class FieldRefinerCriteria : BaseFilterCriteria
    {
        public readonly IField Field;
        /// <summary>
        /// Nullable because the two constructors that take no operator leave it null.
        /// </summary>
        public readonly RefinerOperator? FilterOperator = null;
        /// <summary>
        /// Each constructor sets only one of RefinerValue and Value, so the other stays null.
        /// </summary>
        public readonly IRefinerValue RefinerValue = null;
        public readonly object Value = null;

        public FieldRefinerCriteria(IField field, RefinerOperator filterOperator, IRefinerValue refinerValue)
        {
            Field = field;
            FilterOperator = filterOperator;
            RefinerValue = refinerValue;
        }

        public FieldRefinerCriteria(IField field, RefinerOperator filterOperator, object value)
        {
            Field = field;
            FilterOperator = filterOperator;
            Value = value;
        }

        public FieldRefinerCriteria(IField field, IRefinerValue refinerValue)
        {
            Field = field;
            RefinerValue = refinerValue;
        }        
        
        public FieldRefinerCriteria(IField field, object value)
        {
            Field = field;
            Value = value;
        }
    }
}
