/*
 * Converts generic solutions and their items in both directions, carrying only Title, SiteUrl and
 * WebUrl; rebuilding a solution also needs the client provider and optional logger, which the item
 * does not hold.
 */
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Items;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Mappers
{
    internal class CytefenGenericSolutionInformationMapper
    {
        public static CytefenGenericSolution Map(CytefenGenericSolutionInformationItem item, CytefenHttpClientProvider clientProvider, ILogger? cytefenLogger = null)
        {
            // The item's Key and Expires are not used here; InformationCache.Import passes them to
            // Add separately.
            return new CytefenGenericSolution(clientProvider, item.Title, item.SiteUrl, item.WebUrl, cytefenLogger);
        }

        public static CytefenGenericSolutionInformationItem Map(CytefenGenericSolution item)
        {
            return new CytefenGenericSolutionInformationItem
                   {
                       Title = item.Title,
                       SiteUrl = item.SiteUrl,
                       WebUrl = item.WebUrl
                   };
        }
    }
}
