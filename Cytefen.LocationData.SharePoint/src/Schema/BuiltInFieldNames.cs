/*
 * Internal names of standard SharePoint list and library columns, which queries must use because
 * they often differ from the names users see.
 */
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Schema
{
    [PublicAPI]
    public static class BuiltInFieldNames
    {
        [NotNull]
        public const string Id = "ID";

        [NotNull]
        public const string Title = "Title";

        [NotNull]
        public const string Modified = "Modified";

        /// <summary>
        /// Modified-by is stored under the internal name Editor, and created-by under Author.
        /// </summary>
        [NotNull]
        public const string ModifiedBy = "Editor";

        [NotNull]
        public const string Created = "Created";

        [NotNull]
        public const string CreatedBy = "Author";

        [NotNull]
        public const string FileLeafRef = "FileLeafRef";

        /// <summary>
        /// _x0020_ is the encoding of a space in SharePoint internal names, so this is the column
        /// labelled File Size.
        /// </summary>
        [NotNull]
        public const string FileSize = "File_x0020_Size";

        [NotNull]
        public const string FileType = "File_x0020_Type";

        /// <summary>
        /// Unlike the other constants here this is a dotted name, not a single plain column name.
        /// </summary>
        [NotNull]
        public const string FileTypeMapIco = "HTML_x0020_File_x0020_Type.File_x0020_Type.mapico";

        [NotNull]
        public const string LinkFilename = "LinkFilename";

        [NotNull]
        public const string FSObjType = "FSObjType";
    }
}
