/*
 * Keyword matching mode: AllKeywords is 0, so it is the default, and AnyKeyword is 1.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public enum KeywordInclusion
{
    AllKeywords = 0,
    AnyKeyword = 1
}
