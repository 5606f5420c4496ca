using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Information.Item.Objects;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information;

/// <summary>
/// Result of setting several fields, with a per-field outcome keyed by field name.
/// </summary>
public interface ISetMetadataResult : IFailableResult
{
    /// <summary>
    /// Gets the metadata results for each field that was set.
    /// </summary>
    [NotNull]
    IReadOnlyDictionary<string, ItemFieldValueResult> MetadataResults { get; }
}
