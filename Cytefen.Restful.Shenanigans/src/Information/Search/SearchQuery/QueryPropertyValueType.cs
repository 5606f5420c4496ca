/*
 * Query property value kinds numbered 0 to 5, where None is 0 and UnSupportedType 5 marks kinds
 * that are not supported.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public enum QueryPropertyValueType
{
    None = 0,
    StringType = 1,
    Int32TYpe = 2,
    BooleanType = 3,
    StringArrayType = 4,
    UnSupportedType = 5
}
