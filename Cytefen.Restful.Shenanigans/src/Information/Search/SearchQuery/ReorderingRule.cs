/*
 * A rule that boosts results matching a value under a given match type.
 */
using System;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;

[Serializable]
public class ReorderingRule
{
    public string? MatchValue { get; set; }
    public int Boost { get; set; }
    public ReorderingRuleMatchType MatchType { get; set; }
}
