/*
 * Query optimisation hint: None is 0, full-text index 1, property store 2.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchQuery;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public enum QueryHint
{
    None = 0,
    OptimizeWithFullTextIndex = 1,
    OptimizeWithPropertyStore = 2
}
