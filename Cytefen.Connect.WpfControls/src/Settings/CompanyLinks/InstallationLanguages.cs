using System.Collections.Generic;

namespace Cytefen.Connect.WpfControls.Settings.CompanyLinks
{
    /// <summary>
    /// The installation languages a company link can be made for.
    /// </summary>
    public static class InstallationLanguages
    {
        public const string Norwegian = "Norwegian";
        public const string English = "English";

        public static List<string> AllTypes => new List<string> { Norwegian, English };
    }
}
