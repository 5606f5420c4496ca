/*
 * Interface for items that expose a read-only dictionary of field values keyed by string.
 */
using System.Collections.Generic;
using Cytefen.LocationData.Abstraction.Fields;

namespace Cytefen.LocationData.Abstraction.HandlerFunctions
{
    public interface IFieldValuesItem
    {
        IReadOnlyDictionary<string, IFieldValue> FieldValues { get; }
    }
}
