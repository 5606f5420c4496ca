/*
 * Internal names of SharePoint's built-in computed columns, kept as constants so query and view
 * code share one spelling.
 */
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Schema
{
    [PublicAPI]
    public static class BuiltInComputedFieldNames
    {
        /// <summary>
        /// Same value as BuiltInFieldNames.LinkFilename, so either constant names the same column.
        /// </summary>
        [NotNull]
        public const string LinkFilename = "LinkFilename";

        [NotNull]
        public const string LinkTitleNoMenu = "LinkTitleNoMenu";

        [NotNull]
        public const string LinkTitle = "LinkTitle";

        [NotNull]
        public const string Edit = "Edit";

        [NotNull]
        public const string DocIcon = "DocIcon";
    }
}
