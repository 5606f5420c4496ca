/*
 * Result of reading changes: the change token to resume from, plus the items that changed since
 * the previous token.
 */
using System.Collections.Generic;
using CommunityToolkit.Diagnostics;
using Cytefen.Restful.Shenanigans.ListItemChangeSet.Interfaces;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet.Objects
{
    internal class ChangeVersionResult: IChangeVersionResult
    {
        public ChangeVersionResult(string lastChange,
                                   IReadOnlyList<ChangeSetItem> changedItems)
        {
            // The token must be non-null and not empty or whitespace. This holds for an empty
            // result too, so a caller always gets a usable resume point.
            Guard.IsNotNullOrWhiteSpace(lastChange,
                                        nameof(lastChange));
            Guard.IsNotNull(changedItems,
                            nameof(changedItems));

            LastChangeToken = lastChange;
            ChangedItems = changedItems;
        }


        public string LastChangeToken { get; }
        public IReadOnlyList<IChangeSetItem> ChangedItems { get; }

        public class Factory
        {
            /// <summary>
            /// Builds a result with no changed items that still advances to the given token; a
            /// blank token throws through the constructor's guard.
            /// </summary>
            public static ChangeVersionResult CreateEmptyChangeSet(string lastChangeToken)
            {
                return new ChangeVersionResult(lastChangeToken,
                                               new List<ChangeSetItem>());
            }
        }
    }
}
