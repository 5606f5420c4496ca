/*
 * Matches a field against a list of allowed values; the class is internal, so only this assembly
 * can build it.
 */
using JetBrains.Annotations;
using System;

namespace Cytefen.Restful.Shenanigans.Browsing.Query.Criteria
{
    internal class InFilterCriteria : BaseFilterCriteria
    {
        [NotNull]
        public readonly string Field;

        [NotNull]
        public readonly object[] Values;

        public InFilterCriteria([NotNull] string field, [NotNull] params object[] values)
        {
            if (string.IsNullOrWhiteSpace(field))
            {
                throw new ArgumentException("field");
            }

            // At least one value is required; a call with only a field gives an empty params
            // array, whose Length of 0 throws.
            if (values == null || values.Length < 1)
            {
                throw new ArgumentException("Minimum 1 criteria needed for in filter criteria");
            }

            this.Field = field;
            this.Values = values;
        }
    }
}
