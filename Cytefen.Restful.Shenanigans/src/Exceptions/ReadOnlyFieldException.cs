/*
 * Raised when a read-only field in a list would be assigned; the field name and list url are kept
 * as properties and written into the message.
 */
using System;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Exceptions
{
    [PublicAPI]
    public class ReadOnlyFieldException : Exception
    {
        public string FieldName { get; }
        public string ListUrl { get; }

        public ReadOnlyFieldException(string fieldName, string listUrl, string message = null, Exception innerException = null)
            : base($"Can't set value of Read Only field: {fieldName} in List: {listUrl}\n{message}", innerException)
        {
            FieldName = fieldName;
            ListUrl = listUrl;
        }
    }
}
