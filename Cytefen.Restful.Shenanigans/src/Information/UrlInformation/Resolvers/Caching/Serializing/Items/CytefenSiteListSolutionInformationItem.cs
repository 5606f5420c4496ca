/*
 * Serializable cache shape for a site-list solution, adding the location list URL and the solution
 * type to the generic title and URL fields.
 */
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Items
{
    public class CytefenSiteListSolutionInformationItem : CytefenGenericSolutionInformationItem
    {
        public string LocationListUrl { get; set; } = null!;

        public CytefenSolutionType SolutionType { get; set; }
    }
}
