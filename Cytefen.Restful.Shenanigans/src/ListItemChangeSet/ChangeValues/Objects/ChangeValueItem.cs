/*
 * One result per item change: the item id, the change type, and before/after values when the type
 * has them.
 */
using CommunityToolkit.Diagnostics;
using Cytefen.Restful.Shenanigans.Information.Changes.Enums;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet.ChangeValues.Objects
{
    internal class ChangeValueItem
    {
        public ChangeValueItem(int itemId, ChangeResponseType changeType, [CanBeNull] ChangeBeforeAfterValue beforeAfterValue = null)
        {
            BeforeAfterValue = beforeAfterValue;

            // Item ids must be positive; 0 or a negative id throws ArgumentOutOfRangeException.
            Guard.IsGreaterThan(itemId, 0, nameof(itemId));
            ItemId = itemId;
            ChangeType = changeType;
        }

        public ChangeBeforeAfterValue BeforeAfterValue { get; }
        public int ItemId { get; }

        public ChangeResponseType ChangeType { get; }
    }
}
