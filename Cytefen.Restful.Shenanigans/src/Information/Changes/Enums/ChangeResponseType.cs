using System.Diagnostics.CodeAnalysis;

namespace Cytefen.Restful.Shenanigans.Information.Changes.Enums;

/// <summary>
/// Change kinds reported by the server. The numbers must stay equal to the server's values because
/// responses are mapped by number.
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public enum ChangeResponseType
{
    /// <summary>
    /// Zero, so a default or uninitialized value reads as no change instead of Add.
    /// </summary>
    NoChange = 0,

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
    /// An object has been moved.
    /// </summary>
    MoveAway = 5,

    /// <summary>
    /// An object has been moved.
    /// </summary>
    MoveInto = 6,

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
    /// <remarks>This change type only applicable to SharePoint 2010.</remarks>
    Navigation = 16,

    /// <summary>
    /// A grant for the sharing unique role scope of a securable has been added (implicitly through sharing permissions with other users explicitly through the UI)
    /// </summary>
    ScopeAdd = 17,

    /// <summary>
    /// A sharing grant for the unique role scope of a securable has been removed (implicitly through removing sharing permissions with other users explicitly through the UI)
    /// </summary>
    ScopeDelete = 18,

    /// <summary>
    /// A content type has been added to a list
    /// </summary>
    ListContentTypeAdd = 19,

    /// <summary>
    /// A content type has been removed from a list
    /// </summary>
    ListContentTypeDelete = 20,

    /// <summary>
    /// The content type association was changed on a folder of the list, modifications inside that folder will beed to be discovered some other way  (NetChangeMode=ScopedToRootFolderContentTypeOrder)
    /// </summary>
    /// <remarks>This change type only applicable to SharePoint 2010.</remarks>
    Dirty = 21,

    /// <summary>
    /// The default field values for item may have changed. (This can happen if there is inheritance for field schema and some other list changes field schema, or if a new folder was created)  (NetChangeMode=ScopedToRootFolderContentTypeOrder)
    /// </summary>
    /// <remarks>This change type only applicable to SharePoint 2010.</remarks>
    Activity = 22
}
