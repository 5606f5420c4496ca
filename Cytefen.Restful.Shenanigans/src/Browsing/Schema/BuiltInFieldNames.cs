using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.Schema;

/// <summary>
/// Contains the definition of the built-in field names
/// </summary>
public static class BuiltInFieldNames
{
    /// <summary>
    /// The built-in column name for ID. The unique identifier (unique within the scope of the parent list, document library or site collection) of the entity the property represents.
    /// </summary>
    [NotNull] public const string Id = "ID";

    /// <summary>
    /// The built-in column name for Title. This field is used to store the title of a list item or a document in the library.
    /// </summary>
    [NotNull] public const string Title = "Title";

    /// <summary>
    /// The built-in column name for Modified. Gets the Date and Time that the SPFile was last modified.
    /// </summary>
    [NotNull] public const string Modified = "Modified";

    /// <summary>
    /// The built-in column name for ModifiedBy. Gets the user alias that last modified the SPFile.
    /// </summary>
    [NotNull] public const string ModifiedBy = "Editor";

    /// <summary>
    /// The built-in column name for Created. Gets the Date and Time that the file was created.
    /// </summary>
    [NotNull] public const string Created = "Created";

    /// <summary>
    /// The built-in column name for CreatedBy.
    /// </summary>
    [NotNull] public const string CreatedBy = "Author";

    /// <summary>
    ///  The built-in column name for FileRef. Gets the LookupFieldType value that contains the location of the file in the document library.
    /// </summary>
    [NotNull] public const string FileRef = "FileRef";

    /// <summary>
    /// The built-in column name for FileDirRef.
    /// </summary>
    [NotNull] public const string FileDirRef = "FileDirRef";

    /// <summary>
    /// The built-in column name for FileLeafRef. Gets the LeafName value of the SPFile.
    /// </summary>
    [NotNull] public const string FileLeafRef = "FileLeafRef";

    /// <summary>
    /// The built-in column name for FileSize. Gets the file size of the SPFile.
    /// </summary>
    [NotNull] public const string FileSize = "File_x0020_Size";

    /// <summary>
    /// The built-in column name for FileType.
    /// </summary>
    [NotNull] public const string FileType = "File_x0020_Type";

    /// <summary>
    /// The built-in column name for FileTypeMapIco.
    /// </summary>
    [NotNull] public const string FileTypeMapIco = "HTML_x0020_File_x0020_Type.File_x0020_Type.mapico";

    /// <summary>
    /// The built-in column name for FSObjType. Indicates whether the item is a file or folder; 0=File, 1= Folder.
    /// </summary>
    [NotNull] public const string FSObjType = "FSObjType";

    /// <summary>
    ///  The built-in column name for LinkFilename. Gets the LeafName value of the SPFile.
    /// </summary>
    [NotNull] public const string LinkFilename = "LinkFilename";

    /// <summary>
    ///  The built-in column name for LinkFilename2. Gets the LeafName value of the SPFile.
    /// </summary>
    [NotNull] public const string LinkFilename2 = "LinkFilename2";

    /// <summary>
    ///  The built-in column name for LinkFilenameNoMenu. Gets the LeafName value of the SPFile.
    /// </summary>
    [NotNull] public const string LinkFilenameNoMenu = "LinkFilenameNoMenu";

    /// <summary>
    ///  The built-in column name for LinkTitle. Gets the LeafName value of the SPFile.
    /// </summary>
    [NotNull] public const string LinkTitle = "LinkTitle";

    /// <summary>
    ///  The built-in column name for LinkTitle2. Gets the LeafName value of the SPFile.
    /// </summary>
    [NotNull] public const string LinkTitle2 = "LinkTitle2";

    /// <summary>
    ///  The built-in column name for LinkTitleNoMenu. Gets the LeafName value of the SPFile.
    /// </summary>
    [NotNull] public const string LinkTitleNoMenu = "LinkTitleNoMenu";

    /// <summary>
    /// The built-in column name for Edit.
    /// </summary>
    [NotNull] public const string Edit = "Edit";

    /// <summary>
    /// The built-in column name for DocIcon.
    /// </summary>
    [NotNull] public const string DocIcon = "DocIcon";

    /// <summary>
    /// The built-in column name for FileSizeDisplay.
    /// </summary>
    [NotNull] public const string FileSizeDisplay = "FileSizeDisplay";

    /// <summary>
    /// The built-in column name for ItemChildCount.
    /// </summary>
    [NotNull] public const string ItemChildCount = "ItemChildCount";

    /// <summary>
    /// The built-in column name for FolderChildCount.
    /// </summary>
    [NotNull] public const string FolderChildCount = "FolderChildCount";

    /// <summary>
    /// The built-in column name for ContentTypeId. Gets the content type ID value of the SPFile.
    /// </summary>
    [NotNull] public const string ContentTypeId = "ContentTypeId";

    /// <summary>
    /// The built-in column name for ContentType. Gets the content type value of the SPFile.
    /// </summary>
    [NotNull] public const string ContentType = "ContentType";

    /// <summary>
    /// The built-in column name for Description.
    /// </summary>
    [NotNull] public const string Description = "Description";

    /// <summary>
    /// The built-in column name for SMTotalSize.
    /// </summary>
    [NotNull] public const string SMTotalSize = "SMTotalSize";

    /// <summary>
    /// The built-in column name for DocConcurrencyNumber.
    /// </summary>
    [NotNull] public const string DocConcurrencyNumber = "DocConcurrencyNumber";

    /// <summary>
    /// The built-in column name for IsCheckedoutToLocal. Gets a value that indicates whether the file is checked out to the local computer.
    /// </summary>
    [NotNull] public const string IsCheckedoutToLocal = "IsCheckedoutToLocal";

    /// <summary>
    /// The built-in column name for ProgId.
    /// </summary>
    [NotNull] public const string ProgId = "ProgId";

    /// <summary>
    /// The built-in column name for Restricted.
    /// </summary>
    [NotNull] public const string Restricted = "Restricted";

    /// <summary>
    /// The built-in column name for ServerUrl.
    /// </summary>
    [NotNull] public const string ServerUrl = "ServerUrl";

    /// <summary>
    /// The built-in column name for EncodedAbsUrl.
    /// </summary>
    [NotNull] public const string EncodedAbsUrl = "EncodedAbsUrl";

    /// <summary>
    /// The built-in column name for BaseName. Gets the BaseName value of the SPFile.
    /// </summary>
    [NotNull] public const string BaseName = "BaseName";

    /// <summary>
    /// The built-in column name for UniqueId. Gets the unique ID value of the file.
    /// </summary>
    [NotNull] public const string UniqueId = "UniqueId";

    /// <summary>
    /// The built-in column name for Created_x0020_Date.
    /// </summary>
    [NotNull] public const string Created_x0020_Date = "Created_x0020_Date";
}
