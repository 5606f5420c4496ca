using System.Collections.Generic;

namespace Cytefen.Connect.WpfControls.Settings.CompanyLinks
{
    /// <summary>
    /// The Cytefen modules a company link of type CytefenModule can open.
    /// </summary>
    public static class CytefenModuleTypes
    {
        public const string Project = "Project";
        public const string Contact = "Contact";

        public static List<string> AllTypes => new List<string> { Project, Contact };
    }
}
