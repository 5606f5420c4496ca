/*
 * A preset change query for a list, starting after the given token. It asks for item, list and
 * view changes of nine kinds, from adds and updates to deletions and role assignment changes.
 */
using Cytefen.Restful.Shenanigans.Information.Changes.Enums;

namespace Cytefen.Restful.Shenanigans.Information.Changes.Objects
{
    /// <inheritdoc />
    /// <summary>
    /// Change request for the list.
    /// </summary>
    internal class ListChangeRequest : ChangeRequest
    {
        public ListChangeRequest(string changeToken)
        {
            // The end token, fetch limit and other options keep their ChangeRequest defaults.
            ChangeTokenStart = changeToken;
            ObjectTypesFilterList = new[] {ChangeObjectType.Item, ChangeObjectType.List, ChangeObjectType.View};
            ChangeTypeFilterList = new[]
            {
                ChangeRequestType.Add,
                ChangeRequestType.Move,
                ChangeRequestType.Restore,
                ChangeRequestType.Rename,
                ChangeRequestType.SystemUpdate,
                ChangeRequestType.Update,
                ChangeRequestType.DeleteObject,
                ChangeRequestType.RoleAssignmentAdd,
                ChangeRequestType.RoleAssignmentDelete,
            };
        }
    }
}
