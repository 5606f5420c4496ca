/*
 * Reports several values supplied for one field; the values are copied into a list, so later
 * changes to the source sequence don't show up here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    [PublicAPI]
    public class UnambiguousUpdateValueException : Exception
    {
        public string FieldName { get; }
        public IReadOnlyList<string> Values { get; }

        public UnambiguousUpdateValueException(string fieldName, IEnumerable<string> values, string message = null, Exception innerException = null)
            : base($"More than one Value provided for the same Field: {fieldName}\n{message}", innerException)
        {
            FieldName = fieldName;
            // A null sequence leaves Values null rather than empty; ToList also enumerates a lazy
            // sequence exactly once, here.
            Values = values?.ToList();
        }
    }
}
