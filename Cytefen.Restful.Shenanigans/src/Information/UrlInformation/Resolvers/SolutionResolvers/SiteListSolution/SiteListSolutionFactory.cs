/*
 * Chooses the concrete site list solution class for a solution type.
 */
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.SiteList;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;
using Microsoft.Win32;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteListSolution
{
    internal class SiteListSolutionFactory
    {
        public static CytefenSiteListSolution Create(CytefenHttpClientProvider clientProvider, CytefenSolutionType solutionType, string title, string siteUrl, string webUrl, string locationListUrl, ILogger cytefenLogger = default)
        {
            // Document centers get their own derived class, which takes no solution type argument;
            // every other type, including Other, becomes a plain CytefenSiteListSolution carrying
            // the type it was given.
            if (solutionType == CytefenSolutionType.DocumentCenter)
                return new CytefenDocumentCenterSolution(clientProvider, title, siteUrl, webUrl, locationListUrl, cytefenLogger);
            return new CytefenSiteListSolution(clientProvider, solutionType, title, siteUrl, webUrl, locationListUrl, cytefenLogger);
        }
    }
}
