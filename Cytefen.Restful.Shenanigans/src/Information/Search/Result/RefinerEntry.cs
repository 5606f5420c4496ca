using System.Collections.Generic;

namespace Cytefen.Restful.Shenanigans.Information.Search.Result;

/// <summary>
/// One refiner of a search result: the managed property and its values with their counts.
/// </summary>
public class RefinerEntry
{
    public string? Name { get; internal set; }
    public IReadOnlyList<RefinerValue> Entries { get; internal set; } = new List<RefinerValue>();
}
