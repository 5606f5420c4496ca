/*
 * Converts a solution relation to and from its cache item by copying the location list URL, its
 * only field.
 */
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Items;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Mappers
{
    internal class CytefenSolutionRelationMapper
    {
        public static CytefenSolutionRelation Map(CytefenSolutionInformationRelationItem item)
        {
            return new CytefenSolutionRelation(item.LocationListUrl);
        }

        /// <summary>
        /// Key and Expires are left unset on the new item for the caller to fill.
        /// </summary>
        public static CytefenSolutionInformationRelationItem Map(CytefenSolutionRelation item)
        {
            return new CytefenSolutionInformationRelationItem()
            {
                LocationListUrl = item.LocationListUrl
            };
        }
    }
}
