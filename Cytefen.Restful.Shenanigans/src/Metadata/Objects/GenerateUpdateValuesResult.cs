/*
 * Collects the per-field outcomes of one update-generation run, together with an optional
 * run-level exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Metadata.Objects
{
    public class GenerateUpdateValuesResult
    {
        public GenerateUpdateValuesResult(IEnumerable<GeneratedUpdateValue?>? updateValues)
        {
            // Null input gives an empty list, and null entries are filtered out.
            GeneratedUpdateValues   = (updateValues ?? Enumerable.Empty<GeneratedUpdateValue>()).Where(u => u != null).ToList()!;
            // The run is flagged as failed as soon as any single field failed.
            HasException            = GeneratedUpdateValues.Any(g => g.HasException);
        }

        public GenerateUpdateValuesResult(IEnumerable<GeneratedUpdateValue?>? updateValues, Exception? exception) : this(updateValues)
        {
            // A run-level exception sets the flag even when every field succeeded, and it supplies
            // ErrorMessage.
            if (exception != null)
            {
                HasException = true;
                Exception    = exception;
                ErrorMessage = exception.Message;
            }
        }

        public bool HasException { get; }

        [NotNull]
        [ItemNotNull]
        public IReadOnlyList<GeneratedUpdateValue> GeneratedUpdateValues { get; }

        [CanBeNull]
        public string? ErrorMessage { get; }

        [CanBeNull]
        public Exception? Exception { get; }
    }
}
