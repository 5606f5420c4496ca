namespace Cytefen.Restful.Shenanigans.Information.Changes.Enums;

/// <summary>
/// Change kinds a caller can ask for. The numbers follow the server's values, so 6 is absent: a
/// move is asked for once as Move but is reported as MoveAway (5) and MoveInto (6) in
/// ChangeResponseType. Values 8 to 16 match the response enum, so a cast between the two holds only
/// for those shared values.
/// </summary>
public enum ChangeRequestType
{
    /// <summary>
    /// An object has been added.
    /// </summary>
    Add = 1,

    /// <summary>
    /// An object has been updated.
    /// </summary>
    Update = 2,

    /// <summary>
    /// An object has been deleted, future changes will not include change for this object id.
    /// </summary>
    DeleteObject = 3,

    /// <summary>
    /// An object has been renamed.
    /// </summary>
    Rename = 4,

    /// <summary>
    /// An object has been moved, during a move a move into and a move away will be generated with the same change token for the same object.
    /// </summary>
    Move = 5,

    /// <summary>
    /// An object has been restored. (from the Recycle Bin)
    /// </summary>
    Restore = 7,

    /// <summary>
    /// Role definition has been created (permission lover created)
    /// by the current user for the securable or by the current securable
    /// (implicitly through inheritance from a parent container).
    /// </summary>
    RoleDefinitionAdd = 8,

    /// <summary>
    /// Role definition has been deleted (permission lover removed)
    /// by the current user for the securable or by the current securable
    /// (implicitly through inheritance from a parent container).
    /// </summary>
    RoleDefinitionDelete = 9,

    /// <summary>
    /// Role definition has been updated (permission lover updated)
    /// by the current user for the securable or by the current securable
    /// (implicitly through inheritance from a parent container).
    /// </summary>
    RoleDefinitionUpdate = 10,

    /// <summary>
    /// Role assignment has been created (new user or group has been added to permission lover)
    /// by the current user for the securable or by the current securable
    /// (implicitly through inheritance from a parent container).
    /// </summary>
    RoleAssignmentAdd = 11,

    /// <summary>
    /// Role assignment has been deleted (new user or group has been removed from permission lover)
    /// by the current user for the securable or by the current securable
    /// (implicitly through inheritance from a parent container).
    /// </summary>
    RoleAssignmentDelete = 12,

    /// <summary>
    /// A group membership has been added (new user has been added to Active Directory group).
    /// </summary>
    GroupMembershipAdd = 13,

    /// <summary>
    /// A group membership has been deleted (user has been removed from Active Directory group).
    /// </summary>
    GroupMembershipDelete = 14,

    /// <summary>
    /// A system update
    /// </summary>
    SystemUpdate = 15,

    /// <summary>
    /// A navigation change event (e.g. QuickLink update)
    /// </summary>
    Navigation = 16
}
