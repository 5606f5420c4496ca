/*
 * Collects the options for one search query as settable, serializable properties that the request
 * builder's clause handlers read. Nullable values and null references mean unset. When a value is
 * unset, a handler such as the BypassResultTypes one adds no key to the request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;

[Serializable]
public class SearchQueryProperties
{
    /// <summary>
    /// Null omits the key; true or false is sent as a JSON boolean.
    /// </summary>
    public bool? BypassResultTypes { get; set; }
    /// <summary>
    /// Sent as the culture's LCID number rather than its name.
    /// </summary>
    public CultureInfo? Culture { get; set; }
    public int? DesiredSnippetLength { get; set; }
    public bool? EnableInterleaving { get; set; }
    public bool? EnableNicknames { get; set; }
    public bool? EnableOrderingHitHighlightedProperty { get; set; }
    public bool? EnablePhonetic { get; set; }
    public bool? EnableStemming { get; set; }
    public int? HitHighlightedMultivaluePropertyLimit { get; set; }
    [CanBeNull]
    public IEnumerable<string> HitHighlightedProperties { get; set; }
    public int? MaxSnippetLength { get; set; }
    [CanBeNull]
    public string QueryText { get; set; }
    public int? RowLimit { get; set; }
    public int? StartRow { get; set; }
    public int? SummaryLength { get; set; }
    public int? Timeout { get; set; }
    public bool? TrimDuplicates { get; set; }
    [CanBeNull]
    public IEnumerable<string> SelectProperties { get; set; }
    [CanBeNull]
    public IEnumerable<string> RefinementFilters { get; set; }
    [CanBeNull]
    public IEnumerable<string> Refiners { get; set; }
    [CanBeNull]
    public string HiddenConstraints { get; set; }
    [CanBeNull]
    public IEnumerable<SortValue> SortList { get; set; }
    [CanBeNull]
    public IEnumerable<QueryProperty> Properties { get; set; }
    [CanBeNull]
    public IEnumerable<ReorderingRule> ReorderingRules { get; set; }
    /// <summary>
    /// Blank or whitespace-only text is treated the same as null and is not sent.
    /// </summary>
    [CanBeNull]
    public string CollapseSpecification { get; set; }
    public bool? EnableSorting { get; set; }
}
