/*
 * Holds a site's folder structure setting and an optional document library name; the setters are
 * internal, so only this assembly fills them in.
 */
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteSettings
{
    internal class CytefenSiteSettings
    {
        public BalanceFolderStructure FolderStructure { get; internal set; }

        [CanBeNull]
        public string? DocumentLibraryName { get; internal set; }
    }
}
