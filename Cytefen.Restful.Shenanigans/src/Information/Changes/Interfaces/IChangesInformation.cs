using System;
using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Information.Changes.Enums;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Changes.Interfaces;

/// <summary>
/// A page of changes together with the token to resume from. Passing LastChangeToken to the next
/// query returns only the changes after it, so persist it only after the listed changes have been
/// processed, or some will be skipped.
/// </summary>
public interface IChangesInformation<out T>
{
    /// <summary>
    /// The list of changes that were encountered in the change query
    /// </summary>
    [NotNull]
    IReadOnlyList<T> Changes { get; }

    /// <summary>
    /// The change token of the last discovered change.
    /// </summary>
    [NotNull]
    string LastChangeToken { get; }
}

/// <summary>
/// Base information every change record carries, whatever the object type.
/// </summary>
public interface IChangesItemInformation
{
    /// <summary>
    /// Gets the URL that represents the object if it were to be retrieved.
    /// </summary>
    [NotNull]
    string RestObjectUrl { get; }

    /// <summary>
    /// Gets the _odata change token for the change. This is a change token that when supplied to the original request for changes will retrieve updates changes in sequence.
    /// </summary>
    [NotNull]
    string ChangeToken { get; }

    /// <summary>
    /// Gets the change type that represents the change.
    /// </summary>
    ChangeResponseType ChangeType { get; }

    /// <summary>
    /// Gets the object type that was changed.
    /// </summary>
    ChangeObjectType ChangeObjectType { get; }

    /// <summary>
    /// Gets the change number for the change.
    /// </summary>
    /// <remarks>This is a monotonically increasing change indicator. It is computationally feasible that for very active sites this value might roll over, but not likely.</remarks>
    long ChangeNumber { get; }

    /// <summary>
    /// Gets the site's Id where the change was detected.
    /// </summary>
    Guid SiteId { get; }

    /// <summary>
    /// Gets the time that the change took place (UTC).
    /// </summary>
    DateTime Time { get; }

    /// <summary>
    /// Gets the time that the change record was updated.
    /// </summary>
    DateTime Updated { get; }
}

/// <summary>
/// Change record for a list item. ItemId is only unique within ListId, while UniqueId identifies
/// the item across lists.
/// </summary>
public interface IChangesListItemInformation : IChangesItemInformation
{
    /// <summary>
    /// Gets the ID for the object.
    /// </summary>
    int ItemId { get; }

    /// <summary>
    /// Gets the list ID where the object resides
    /// </summary>
    Guid ListId { get; }

    /// <summary>
    /// Gets the unique identifier of the object.
    /// </summary>
    Guid UniqueId { get; }

    /// <summary>
    /// Gets the ID of the web where the object resides.
    /// </summary>
    Guid WebId { get; }
}
