/*
 * Adds a balance folder structure and a library name to the site-list solution, for solutions that
 * resolve content by folder.
 */
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteSettings;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.SiteList;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.FolderList
{
    internal abstract class CytefenFolderSolution : CytefenSiteListSolution
    {
        /// <summary>
        /// Number of folder levels below the library that form one folder unit. Subclasses skip the
        /// folder lookup entirely when this is Name.
        /// </summary>
        public BalanceFolderStructure FolderStructure { get; }
        /// <summary>
        /// Appended to the site URL to form the library URL; if blank, the contact solution skips
        /// the folder lookup.
        /// </summary>
        public string LibraryName { get; }

        protected CytefenFolderSolution(CytefenHttpClientProvider clientProvider, CytefenSolutionType solutionType, string title, string siteUrl, string webUrl,
                                     string locationListUrl, BalanceFolderStructure folderStructure, string libraryName, ILogger cytefenLogger = null)
            : base(clientProvider, solutionType, title, siteUrl, webUrl, locationListUrl, cytefenLogger)
        {
            FolderStructure = folderStructure;
            LibraryName = libraryName;
        }
    }
}
