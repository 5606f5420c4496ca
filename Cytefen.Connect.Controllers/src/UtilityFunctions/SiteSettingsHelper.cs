/*
 * Downloads SiteSettings.xml from a site settings list URL and collects the project module
 * definitions in it into a ProjectsInAdditionalTab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Cytefen.Connect.Controllers.UtilityFunctions
{
    public static class SiteSettingsHelper
    {
        public static async Task<XDocument> GetSiteSettingsAsync(string siteSettingsListUrl)
        {
            // The file name is appended after a slash, so siteSettingsListUrl is expected without
            // a trailing one. ConfigureAwait(true) resumes on the captured context.
            var data = await Utility.FileOperations.GetFileContentAsync(siteSettingsListUrl + "/SiteSettings.xml").ConfigureAwait(true);

            // Loaded from the raw bytes so the encoding is detected from the BOM or XML declaration.
            using (var stream = new System.IO.MemoryStream(data))
            {
                return XDocument.Load(stream);
            }
        }

        public static async Task<ProjectsInAdditionalTab> GetProjectsInAdditionalTabAsync(string siteSettingsListUrl)
        {
            var settings = await GetSiteSettingsAsync(siteSettingsListUrl).ConfigureAwait(true);

            // Element takes the first match at each step, so only the first AdditionalTab is read.
            // Any missing element along the path yields null and an empty Projects list. Module
            // names "prosjekt" and "project" match in any case, and a Module without a Name
            // attribute is skipped.
            var locations = settings?.Element("Settings")
                                    ?.Element("AdditionalTabs")
                                    ?.Element("AdditionalTab")
                                    ?.Element("Settings")
                                    ?.Element("ModuleResolver")
                                    ?.Elements("Module")
                                    .Where(fn => fn.Attribute("Name")?.Value.ToLower() == "prosjekt"
                                        || fn.Attribute("Name")?.Value.ToLower() == "project");

            var projectsInAdditionalTab = new ProjectsInAdditionalTab();
            if (locations != null)
            {
                // Each absent child element leaves its property null.
                foreach (var location in locations)
                {
                    projectsInAdditionalTab.Projects.Add(
                        new Project
                        {
                            SiteRelativeUrlToSitelist = location?.Element("SiteRelativeUrlToSitelist")?.Value,
                            SiteRelativeFieldToConnectedResource = location?.Element("SiteRelativeFieldToConnectedResource")?.Value,
                            SitelistName = location?.Element("SitelistName")?.Value,
                            IdField = location?.Element("IdField")?.Value
                        });
                }
            }

            return projectsInAdditionalTab;
        }
    }

    public class ProjectsInAdditionalTab
    {
        /// <summary>
        /// Initialised so that callers get an empty list rather than null when nothing matched.
        /// </summary>
        public List<Project> Projects { get; set; } = new List<Project>();
    }

    public class Project
    {
        public string SiteRelativeUrlToSitelist { get; set; }

        public string SiteRelativeFieldToConnectedResource { get; set; }

        public string SitelistName { get; set; }

        public string IdField { get; set; }
    }
}
