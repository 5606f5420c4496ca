using System.Diagnostics.CodeAnalysis;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;

/// <summary>
/// Condition that selects which results a reordering rule moves.
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public enum ReorderingRuleMatchType
{
    ResultContainsKeyword = 0,
    TitleContainsKeyword = 1,
    TitleMatchesKeyword = 2,
    UrlStartsWith = 3,
    UrlExactlyMatches = 4,
    ContentTypeIs = 5,
    FileExtensionMatches = 6,
    ResultHasTag = 7,
    /// <remarks>
    /// When using this match type the Criteria element must be set to a valid condition expression.
    ///
    /// These take the form of "offset:min..max" where 0 is the top of the current results page, and -x or +x is the range of result item positions to be effected where 0 is the top of the currents results page.
    ///
    /// For example "-5:1..3" moves the first to third top results to a new location within +- 5 items of the current positions.
    /// "+10:2..3" options the second to third top results to within 10 positions of the current results page.
    /// 
    /// Use this rule to produce more generic behavior than the other matching conditions above (or virtualized example when a named match is not available for your use case).
    /// 
    /// </remarks>
    ManualCondition = 8
}
