/*
 * Serializable cache shape for a folder-based solution, adding a folder structure and a library
 * name to the inherited site-list solution fields.
 */
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteSettings;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Items
{
    public class CytefenFolderSolutionInformationItem : CytefenSiteListSolutionInformationItem
    {
        public BalanceFolderStructure FolderStructure { get; set; }

        public string LibraryName { get; set; } = null!;
    }
}
