using System.Diagnostics.CodeAnalysis;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;

/// <summary>
/// Search back end to target. Default means no specific provider is chosen.
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public enum SearchProvider
{
    /// <summary>
    /// A known Sharepoint Search Endpoint.
    /// </summary>
    Default = 0,

    /// <summary>
    /// Sharepoint Search.
    /// </summary>
    SharepointSearch = 1,

    /// <summary>
    /// FAST Search.
    /// </summary>
    FASTSearch = 2
}
