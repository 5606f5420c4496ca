/*
 * Converts folder list solutions and their serializable items in both directions. Map on an item
 * rebuilds a solution through FolderListSolutionFactory, passing the client provider and logger.
 * Map on a solution copies its seven fields into a new item.
 */
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Items;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.FolderListSolution;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.FolderList;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Mappers
{
    internal class CytefenFolderSolutionInformationMapper
    {
        public static CytefenFolderSolution Map(CytefenFolderSolutionInformationItem item, CytefenHttpClientProvider clientProvider, ILogger? cytefenLogger = null)
        {
            return FolderListSolutionFactory.Create(clientProvider, item.SolutionType, item.Title, item.SiteUrl, item.WebUrl, item.LocationListUrl,
                                                    item.FolderStructure, item.LibraryName, cytefenLogger);
        }

        /// <summary>
        /// Only these fields survive an export and import round trip; Key and Expires are filled in
        /// afterwards by InformationCache.Export.
        /// </summary>
        public static CytefenFolderSolutionInformationItem Map(CytefenFolderSolution cacheItem)
        {
            return new CytefenFolderSolutionInformationItem
                   {
                       Title = cacheItem.Title,
                       SiteUrl = cacheItem.SiteUrl,
                       WebUrl = cacheItem.WebUrl,
                       LocationListUrl = cacheItem.LocationListUrl,
                       FolderStructure = cacheItem.FolderStructure,
                       LibraryName = cacheItem.LibraryName,
                       SolutionType = cacheItem.SolutionType
                   };
        }
    }
}
