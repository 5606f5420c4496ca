/*
 * Holds one block of relevant search results: a title and its URL, three row counts, optional
 * string-keyed properties, and rows that each map string keys to SpKeyValue entries. Setters are
 * assembly-internal.
 */
using System.Collections.Generic;

namespace Cytefen.Restful.Shenanigans.Information.Search.Result;

public class RelevantResultData
{
    public string? ResultTitle { get; internal set; }
    public string? ResultTitleUrl { get; internal set; }
    public int RowCount { get; internal set; }
    public int TotalRows { get; internal set; }
    public int TotalRowsIncludingDuplicates { get; internal set; }
    public IReadOnlyDictionary<string, SpKeyValue>? Properties { get; internal set; }
    public IReadOnlyList<IReadOnlyDictionary<string, SpKeyValue>> Rows { get; internal set; }
}
