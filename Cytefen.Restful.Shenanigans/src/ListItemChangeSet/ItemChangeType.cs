/*
 * Item change kinds with explicit numbers from 0 to 11. The numbering differs from
 * ChangeResponseType: for example ItemMovedInto is 4 here but MoveInto is 6 there, so the two must
 * not be cast into each other.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet;

[SuppressMessage("ReSharper", "InconsistentNaming")]
[SuppressMessage("ReSharper", "UnusedMember.Global")]
public enum ItemChangeType
{
    ItemAdded = 0,
    ItemUpdated = 1,
    ItemSystemUpdated = 2,
    ItemDeleted = 3,
    ItemMovedInto = 4,
    ItemMovedAway = 5,
    ItemRenamed = 6,
    ItemRestored = 7,
    ItemRoleAssignmentAdded = 8,
    ItemRoleAssignmentDeleted = 9,
    ItemScopeAdded = 10,
    ItemScopeDeleted = 11
}
