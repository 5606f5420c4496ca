using System.Diagnostics.CodeAnalysis;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;

/// <summary>
/// Ascending is 0, so an unset sort order defaults to ascending.
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public enum SortOrder
{
    /// <summary>
    /// Sorted ascending.
    /// </summary>
    Ascending = 0,

    /// <summary>
    /// Sorted descending.
    /// </summary>
    Descending = 1
}
