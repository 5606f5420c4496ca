/*
 * Serializable cache shape for a solution relation, holding only its location list URL.
 */
namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Items
{
    public class CytefenSolutionInformationRelationItem : BaseSerializeItem
    {
        public string LocationListUrl { get; set; } = null!;
    }
}
