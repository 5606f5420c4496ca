using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Items;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing
{
    /// <summary>
    ///     Url information data.
    /// </summary>
    public class CytefenUrlInformationData
    {
        /// <summary>
        ///     For all other document sets.
        /// </summary>
        public List<CytefenGenericSolutionInformationItem> CytefenGenericSolutionInformationItems { get; set; }

        /// <summary>
        ///     For all document sets with folder list or location list.
        /// </summary>
        public List<CytefenFolderSolutionInformationItem> CytefenFolderSolutionInformationItems { get; set; }

        /// <summary>
        ///     For the solutions with a site list.
        /// </summary>
        public List<CytefenSiteListSolutionInformationItem> CytefenSiteListSolutionInformationItems { get; set; }

        /// <summary>
        ///     Related solution for a site to each other.
        /// </summary>
        public List<CytefenSolutionInformationRelationItem> CytefenSolutionInformationRelationItems { get; set; }

        /// <summary>
        ///     various url information for site or web url.
        /// </summary>
        public List<CytefenUrlInformationItem> CytefenUrlInformationItems { get; set; }
    }
}
