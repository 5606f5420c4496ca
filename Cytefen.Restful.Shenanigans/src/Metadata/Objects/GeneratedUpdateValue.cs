/*
 * Holds the outcome of coercing one named field. It contains either the generated name and value
 * entries or the exception that stopped them.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Metadata.Objects
{
    public class GeneratedUpdateValue
    {
        public GeneratedUpdateValue(string fieldName, IReadOnlyList<FieldNameAndJsonValue>? fieldNameAndJsonValues)
        {
            // A null fieldName throws here instead of being stored, so FieldName is never null.
            FieldName                = fieldName ?? throw new ArgumentNullException(nameof(fieldName));
            FieldNameAndJsonValues   = fieldNameAndJsonValues;
        }

        /// <summary>
        /// This constructor leaves FieldNameAndJsonValues null. HasException is true even when
        /// exception is null, and ErrorMessage is then null.
        /// </summary>
        public GeneratedUpdateValue(string fieldName, Exception exception)
        {
            FieldName       = fieldName ?? throw new ArgumentNullException(nameof(fieldName));
            HasException    = true;
            Exception       = exception;
            ErrorMessage    = exception?.Message;
        }

        [NotNull]
        public string FieldName { get; }

        [CanBeNull]
        public IReadOnlyList<FieldNameAndJsonValue>? FieldNameAndJsonValues { get; }

        public bool HasException { get; }

        [CanBeNull]
        public string? ErrorMessage { get; }

        [CanBeNull]
        public Exception? Exception { get; }
    }
}
