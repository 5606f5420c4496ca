using System.Collections.Generic;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet.Interfaces;

/// <summary>
/// Changes to one item since a given change token, listed in order.
/// </summary>
public interface IChangeSetItem
{
    int ItemId { get; }

    /// <summary>
    /// List of changes made to the item, for a given change token.
    /// </summary>
    [NotNull]
    IReadOnlyList<IChangeSetItemChange> Changes { get; }
}
