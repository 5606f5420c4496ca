using System.Text.RegularExpressions;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Tools
{
    /// <summary>
    /// The rules SharePoint Online applies to the name of a file or folder (one path segment): none of
    /// the characters " * : &lt; &gt; ? / \ |, no "_vti_", no leading "~$", no leading or trailing
    /// white space, and none of the reserved names (CON, PRN, AUX, NUL, COM0-9, LPT0-9, .lock, desktop.ini).
    /// </summary>
    [PublicAPI]
    public static class SharePointOnlineFileFolderNameSanitation
    {
        /// <summary>
        /// Matches (ignoring case) any name that breaks the rules.
        /// </summary>
        [NotNull]
        public const string IllegalNameRegexPattern =
            @"[""*:<>?/\\|]|_vti_|^~\$|^\s|\s$|^(con|prn|aux|nul|com[0-9]|lpt[0-9]|\.lock|desktop\.ini)$";

        private static readonly Regex IllegalNameRegex = new Regex(IllegalNameRegexPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        /// <summary>
        /// False for an empty name and for any name <see cref="IllegalNameRegexPattern"/> matches.
        /// </summary>
        public static bool IsNameLegal([CanBeNull] string name)
        {
            return !string.IsNullOrWhiteSpace(name) && !IllegalNameRegex.IsMatch(name);
        }
    }
}
