using System.Collections.Generic;

namespace Cytefen.Connect.WpfControls.Settings.CompanyLinks
{
    /// <summary>
    /// The kinds of company link the create-link form offers; a link's Type holds one of these.
    /// </summary>
    public static class CompanyLinkUiTypes
    {
        public const string SharePoint = "SharePoint";
        public const string Linklist = "Linklist";
        public const string CytefenModule = "CytefenModule";

        public static List<string> AllTypes => new List<string> { SharePoint, Linklist, CytefenModule };
    }
}
