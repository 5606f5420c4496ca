/*
 * Reports a field name missing from a list url; both are kept as properties and written into the
 * message, with optional extra text on the next line.
 */
using System;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    [PublicAPI]
    public class FieldNotFoundException : Exception
    {
        public string FieldName { get; }
        public string ListUrl { get; }

        public FieldNotFoundException(string fieldName, string listUrl, string message = null, Exception innerException = null)
            : base($"Could not find Field: {fieldName} in List: {listUrl}\n{message}", innerException)
        {
            FieldName = fieldName;
            ListUrl = listUrl;
        }
    }
}
