/*
 * Converts between a live site-list solution and its serializable cache item, in both directions.
 */
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Items;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteListSolution;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.SiteList;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Mappers
{
    // ReSharper disable once InconsistentNaming
    internal class CytefenSiteListInformationMapper
    {
        /// <summary>
        /// The cached item holds only data, so a working solution is rebuilt through
        /// SiteListSolutionFactory, which needs the client provider and the optional logger. Key
        /// and Expires are not read.
        /// </summary>
        public static CytefenSiteListSolution Map(CytefenSiteListSolutionInformationItem item, CytefenHttpClientProvider clientProvider, ILogger? cytefenLogger = null)
        {
            var solution = SiteListSolutionFactory.Create(clientProvider, item.SolutionType, item.Title, item.SiteUrl, item.WebUrl, item.LocationListUrl, cytefenLogger);
            
            return solution;
        }

        /// <summary>
        /// Copies only the five data fields. Key stays null and Expires stays unset, so the caller
        /// has to fill them before the item is cached.
        /// </summary>
        public static CytefenSiteListSolutionInformationItem Map(CytefenSiteListSolution item)
        {
            return new CytefenSiteListSolutionInformationItem()
            {
                Title = item.Title,
                SiteUrl = item.SiteUrl,
                WebUrl = item.WebUrl,
                LocationListUrl = item.LocationListUrl,
                SolutionType = item.SolutionType
            };
        }
    }
}
