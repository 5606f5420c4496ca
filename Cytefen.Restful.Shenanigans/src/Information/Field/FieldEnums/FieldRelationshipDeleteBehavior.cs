namespace Cytefen.Restful.Shenanigans.Information.Field.FieldEnums;

/// <summary>
/// What happens to items that look up a list item when that item is deleted.
/// </summary>
internal enum FieldRelationshipDeleteBehavior
{
    /// <summary>
    /// No notification will be given and the deleted reference will remain in place unless further action is taken.
    /// </summary>
    None,

    /// <remarks>The referential integrity actions identified in this column are valid for list and document libraries in all versions of SharePoint.</remarks>
    /// <summary>
    /// When a list item that creates a primary field value is deleted, all list items that create a dependent lookup
    /// field's value that reference the deleted list item are permanently deleted, without being first moved to the
    /// Recycle Bin.
    /// </summary>
    Cascade,

    /// <remarks>For the document library, this behavior is not valid for the Folder feature.</remarks>
    /// <summary>
    /// Deletions will be prevented until the item that uses the field is first deleted.
    /// </summary>
    Restrict
}
