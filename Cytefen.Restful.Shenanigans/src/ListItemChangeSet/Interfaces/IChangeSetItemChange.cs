using System.Collections.Generic;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet.Interfaces;

/// <summary>
/// One change to an item along with the field values it changed.
/// </summary>
public interface IChangeSetItemChange
{
    ItemChangeType ChangeType { get; }

    /// <summary>
    /// List of changed values made to the item in this change.
    /// </summary>
    /// <remarks>This change set group computed fields with their base fields, so if Title changed the FileLeafRef will show up in the same single Change object</remarks>
    [NotNull]
    IReadOnlyList<IChangeSetItemChangeValue> ChangedValues { get; }
}
