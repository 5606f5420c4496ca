/*
 * A named query property whose string value is tagged with a value type.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;

[Serializable]
public class QueryProperty
{
    public string? Name { get; set; }
    public string? Value { get; set; }
    public QueryPropertyValueType ValueType { get; set; }
}
