/*
 * Turns each change kind from a changes response into the matching list item change kind with one
 * static switch, one case per kind, so raw change records become item-level events. A kind with no
 * case is not given a default; it throws instead.
 */
using System;
using Cytefen.Restful.Shenanigans.Information.Changes.Enums;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet
{
	/// <summary>
	/// Provides methods for mapping change set types from one format to another.
	/// </summary>
	internal class ChangeSetTypeMapping
	{
		/// <summary>
		/// Maps a ChangeResponseType to an ItemChangeType.
		/// </summary>
		/// <param name="changeResponseType">The ChangeResponseType to map.</param>
		/// <returns>The mapped ItemChangeType.</returns>
		public static ItemChangeType Map(ChangeResponseType changeResponseType)
		{
			switch(changeResponseType)
			{
				case ChangeResponseType.Add:
					return ItemChangeType.ItemAdded;
				case ChangeResponseType.Update:
					return ItemChangeType.ItemUpdated;
				case ChangeResponseType.SystemUpdate:
					return ItemChangeType.ItemSystemUpdated;
				case ChangeResponseType.DeleteObject:
					return ItemChangeType.ItemDeleted;
				case ChangeResponseType.MoveInto:
					return ItemChangeType.ItemMovedInto;
				case ChangeResponseType.MoveAway:
					return ItemChangeType.ItemMovedAway;
				case ChangeResponseType.Rename:
					return ItemChangeType.ItemRenamed;
				case ChangeResponseType.Restore:
					return ItemChangeType.ItemRestored;
				// Role assignment and scope changes are mapped as well, so permission changes on
				// an item reach callers as item changes.
				case ChangeResponseType.RoleAssignmentAdd:
					return ItemChangeType.ItemRoleAssignmentAdded;
				case ChangeResponseType.RoleAssignmentDelete:
					return ItemChangeType.ItemRoleAssignmentDeleted;
				case ChangeResponseType.ScopeAdd:
					return ItemChangeType.ItemScopeAdded;
				case ChangeResponseType.ScopeDelete:
					return ItemChangeType.ItemScopeDeleted;
				default:
					// Any value without a case above ends here. An undefined numeric enum value
					// prints as its number in the message.
					throw new Exception($"{changeResponseType} not a valid list item change type");
			}
		}
	}
}
