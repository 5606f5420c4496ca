/*
 * Tests that a named field has no value; a null, empty or whitespace field name throws
 * ArgumentException.
 */
using JetBrains.Annotations;
using System;

namespace Cytefen.Restful.Shenanigans.Browsing.Query.Criteria
{
    public class IsNullFilterCriteria : BaseFilterCriteria
    {
        [NotNull]
        public readonly string Field;

        public IsNullFilterCriteria([NotNull] string field)
        {
            if (string.IsNullOrWhiteSpace(field))
            {
                throw new ArgumentException("field");
            }

            this.Field = field;
        }
    }
}
