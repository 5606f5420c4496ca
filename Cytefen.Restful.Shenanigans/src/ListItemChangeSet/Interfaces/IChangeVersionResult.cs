/*
 * Holds the non-null last change token and list of changed items.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet.Interfaces;

public interface IChangeVersionResult
{
    [NotNull]
    string LastChangeToken { get; }

    [NotNull]
    IReadOnlyList<IChangeSetItem> ChangedItems { get; }
}
