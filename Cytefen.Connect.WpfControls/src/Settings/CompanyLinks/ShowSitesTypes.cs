using System.Collections.Generic;

namespace Cytefen.Connect.WpfControls.Settings.CompanyLinks
{
    /// <summary>
    /// What a link shows when opened; a link's ShowSitesType and a favourite's ShowSites hold one of these.
    /// </summary>
    public static class ShowSitesTypes
    {
        public const string Default = "Default";
        public const string DocumentCenter = "DocumentCenter";
        public const string ProjectList = "ProjectList";
        public const string Case = "Case";
        public const string OneDrive = "OneDrive";

        /// <summary>Offered where the link can only open its own location.</summary>
        public static List<string> OnlyDefaultType => new List<string> { Default };

        public static List<string> AllTypes => new List<string> { Default, DocumentCenter, ProjectList, Case };
    }
}
