/*
 * Two reserved names, _FILE and _FOLDER, whose underscore prefix and capitals set them apart from
 * the column name constants.
 */
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Schema
{
    [PublicAPI]
    public static class SpecialFiledNames
    {
        [NotNull]
        public const string File = "_FILE";

        [NotNull]
        public const string Folder = "_FOLDER";
    }
}
