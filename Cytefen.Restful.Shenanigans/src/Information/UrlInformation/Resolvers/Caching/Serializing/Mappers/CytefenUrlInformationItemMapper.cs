/*
 * Converts resolved URL information to and from its flat cache item. Each of the ten data fields
 * is copied across in both directions.
 */
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Items;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.UrlInformation;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Mappers
{
    // ReSharper disable once InconsistentNaming
    internal class CytefenUrlInformationItemMapper
    {
        /// <summary>
        /// Key and Expires on the item are ignored. Optional values such as LocationListItemId and
        /// CaseNo pass through as null when they are absent.
        /// </summary>
        public static CytefenUrlInformation Map(CytefenUrlInformationItem item)
        {
            // Argument order must match the CytefenUrlInformation constructor; the adjacent
            // string parameters will compile even when swapped.
            return new CytefenUrlInformation(
                item.Url,
                item.SolutionType,
                item.SolutionTitle,
                item.SiteUrl,
                item.WebUrl,
                item.Title,
                item.LocationListUrl,
                item.LocationListItemId,
                item.CaseNo,
                item.ListUrl
            );
        }

        /// <summary>
        /// Named initializers make the order irrelevant here, unlike in the constructor call above.
        /// Key and Expires stay unset for the caller.
        /// </summary>
        public static CytefenUrlInformationItem Map(CytefenUrlInformation item)
        {
            return new CytefenUrlInformationItem()
            {
                Url = item.Url,
                Title = item.Title,
                CaseNo = item.CaseNo,
                LocationListItemId = item.LocationListItemId,
                SolutionType = item.SolutionType,
                LocationListUrl = item.LocationListUrl,
                SiteUrl = item.SiteUrl,
                SolutionTitle = item.SolutionTitle,
                WebUrl = item.WebUrl,
                ListUrl = item.ListUrl
            };
        }
    }
}
