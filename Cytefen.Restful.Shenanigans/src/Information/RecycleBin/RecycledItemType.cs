/*
 * Kinds of recycled item, each with an explicit number from 0 to 9.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cytefen.Restful.Shenanigans.Information.RecycleBin;

[SuppressMessage("ReSharper", "InconsistentNaming")]
[SuppressMessage("ReSharper", "UnusedMember.Global")]
public enum RecycledItemType
{
    /// <summary>
    /// The zero value means no type, so a default value reads as none.
    /// </summary>
    RecycledItemTypeNone = 0,
    RecycledItemTypeFile = 1,
    RecycledItemTypeFileVersion = 2,
    RecycledItemTypeListItem = 3,
    RecycledItemTypeList = 4,
    RecycledItemTypeFolder = 5,
    /// <summary>
    /// FolderWithList (6) and ListCascadeParent (9) are separate kinds from Folder (5) and List
    /// (4).
    /// </summary>
    RecycledItemTypeFolderWithList = 6,
    RecycledItemTypeAttachment = 7,
    RecycledItemTypeListItemVersion = 8,
    RecycledItemTypeListCascadeParent = 9
}
