/*
 * Compares one named field against a value using a filter operator; the value may be null, but the
 * field name may not.
 */
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using JetBrains.Annotations;
using System;

namespace Cytefen.Restful.Shenanigans.Browsing.Query.Criteria
{
    public class FieldFilterCriteria : BaseFilterCriteria
    {
        [NotNull]
        public readonly string Field;

        public readonly FilterOperator FilterOperator;

        [CanBeNull]
        public readonly object Value;

        public FieldFilterCriteria([NotNull] string field, FilterOperator filterOperator, [CanBeNull] object value)
        {
            // Empty and whitespace-only names are rejected as well as null, and the exception
            // message carries only the parameter name.
            if (string.IsNullOrWhiteSpace(field))
            {
                throw new ArgumentException("field");
            }

            this.Field = field;
            this.FilterOperator = filterOperator;
            this.Value = value;
        }
    }
}
