/*
 * Tests that a named field holds a value; a null, empty or whitespace field name throws
 * ArgumentException.
 */
using JetBrains.Annotations;
using System;

namespace Cytefen.Restful.Shenanigans.Browsing.Query.Criteria
{
    public class IsNotNullFilterCriteria : BaseFilterCriteria
    {
        [NotNull]
        public readonly string Field;

        public IsNotNullFilterCriteria([NotNull] string field)
        {
            if (string.IsNullOrWhiteSpace(field))
            {
                throw new ArgumentException("field");
            }

            this.Field = field;
        }
    }
}
