using System;
using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Information.Metadata.Values;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Item.Versions.Interfaces;

/// <summary>
/// One stored version of a list item together with its field values at that version. VersionId and
/// VersionNumber differ: VersionId is the server's internal identifier, and VersionNumber is the
/// number shown to users.
/// </summary>
public interface IItemVersionInformation
{
    /// <summary>
    /// Gets the ID of the item that is the version.
    /// </summary>
    int ItemId { get; }

    /// <summary>
    /// Gets a value indicating if this version is a current version of a draft of a version that is not published.
    /// </summary>
    bool IsCurrentVersion { get; }

    /// <summary>
    /// Gets the ID of this version of the item.
    /// </summary>
    /// <remarks>Item 1, version is number 1 == 12 temporarily then promoted to version 2 == 13 next version == 2.</remarks>
    int VersionId { get; }

    /// <summary>
    /// Gets the version number of the item.
    /// </summary>
    int VersionNumber { get; }

    /// <summary>
    /// Gets the time that the version was created.
    /// </summary>
    DateTime Created { get; }

    /// <summary>
    /// Gets the user that created the version.
    /// </summary>
    [NotNull]
    UserValue CreatedBy { get; }

    /// <summary>
    /// Gets the time that the version was modified.
    /// </summary>
    DateTime Modified { get; }

    /// <summary>
    /// Gets the user that modified the version.
    /// </summary>
    [NotNull]
    UserValue ModifiedBy { get; }

    /// <summary>
    /// Gets the metadata values that exist on the list associated with the item that the version belongs to.
    /// </summary>
    [NotNull]
    IReadOnlyDictionary<string, object> Metadata { get; }

    /// <summary>
    /// Gets the list URL that the item belongs to.
    /// </summary>
    /// <remarks>User should be careful when working with this URL as it may represent a folder within a list.</remarks>
    [NotNull]
    string ListUrl { get; }

    /// <summary>
    /// Gets the items F file reference.
    /// </summary>
    [NotNull]
    string FileRef { get; }

    /// <summary>
    /// Gets the items F file directory reference.
    /// </summary>
    [NotNull]
    string FileDirRef { get; }
}
