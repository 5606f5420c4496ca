/*
 * Maps a solution type to the folder solution class that represents it. The same title, urls,
 * folder structure, library name and logger go to whichever constructor is chosen. The contact
 * resolver passes the structure and library name taken from site settings.
 */
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteSettings;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.FolderList;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.FolderList.Case;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.FolderList.Contact;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.FolderListSolution
{
    internal class FolderListSolutionFactory
    {
        /// <summary>
        /// No argument is checked before construction; values, including a null library name, go to
        /// the constructors as given.
        /// </summary>
        public static CytefenFolderSolution Create(CytefenHttpClientProvider clientProvider, CytefenSolutionType solutionType, string title, string siteUrl, string webUrl, string locationListUrl, BalanceFolderStructure folderStructure, string libraryName, ILogger? cytefenLogger = null)
        {
            // Only Case (and CustomCase, the type the case resolver asks for) and Contact map to
            // folder solutions; every other solution type, including a generic one, falls through
            // to the exception.
            switch (solutionType)
            {
                case CytefenSolutionType.Case:
                case CytefenSolutionType.CustomCase:
                    return new CytefenCaseSolution(clientProvider, title, siteUrl, webUrl, locationListUrl, folderStructure, libraryName, cytefenLogger);
                case CytefenSolutionType.Contact:
                    return new CytefenContactSolution(clientProvider, title, siteUrl, webUrl, locationListUrl, folderStructure, libraryName, cytefenLogger);
            }
            
            // Reached for any type without a case above; the message names the unsupported type,
            // so logs show which one arrived.
            throw new System.NotImplementedException($"Not supported foldersolution {solutionType}");
        }
    }
}
