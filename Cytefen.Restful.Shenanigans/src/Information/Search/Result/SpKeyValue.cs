/*
 * Pairs a key with a string value and text naming the value's type.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Information.Search.Result;

public class SpKeyValue
{
    public string? Key { get; internal set; }
    public string? Value { get; internal set; }
    public string? ValueType { get; internal set; }
}
