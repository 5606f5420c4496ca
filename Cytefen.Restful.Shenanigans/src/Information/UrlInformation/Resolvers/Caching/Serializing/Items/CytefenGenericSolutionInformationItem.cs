/*
 * Serializable cache shape holding the title, site URL and web URL that the solution information
 * items share.
 */
namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Items
{
    public class CytefenGenericSolutionInformationItem : BaseSerializeItem
    {
        public string Title { get; set; } = null!;

        public string SiteUrl { get; set; } = null!;

        public string WebUrl { get; set; } = null!;
    }
}
