/*
 * Immutable result entry pairing a positive list item id with its ordered changes.
 */
using System.Collections.Generic;
using CommunityToolkit.Diagnostics;
using Cytefen.Restful.Shenanigans.ListItemChangeSet.Interfaces;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet.Objects
{
    public class ChangeSetItem: IChangeSetItem
    {
        public ChangeSetItem(int itemId,
                             [NotNull] IReadOnlyList<ChangeSetItemChange> changes)
        {
            // An id of zero or below throws an ArgumentOutOfRangeException.
            Guard.IsGreaterThan(itemId,
                                0,
                                nameof(itemId));
            Guard.IsNotNull(changes,
                            nameof(changes));

            ItemId = itemId;
            // The list reference is stored as given, not copied. It is exposed through the
            // interface type by read-only list covariance.
            Changes = changes;
        }


        public int ItemId { get; }
        public IReadOnlyList<IChangeSetItemChange> Changes { get; }
    }
}
