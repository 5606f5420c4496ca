/*
 * One sort key: a property name and its sort direction.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;

[Serializable]
public class SortValue
{
    public string? Property { get; set; }
    public SortOrder Order { get; set; }
}
