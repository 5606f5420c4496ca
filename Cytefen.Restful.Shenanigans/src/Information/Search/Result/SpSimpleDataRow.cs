/*
 * One result row, as a read-only map from string keys to SpKeyValue entries.
 */
using System.Collections.Generic;

namespace Cytefen.Restful.Shenanigans.Information.Search.Result;

public class SpSimpleDataRow
{
    public IReadOnlyDictionary<string, SpKeyValue> Values { get; internal set; }
}
