/*
 * Immutable pair of a link URL and its description, both set only through the constructor.
 */
namespace Cytefen.Restful.Shenanigans.Browsing.List.Mapping.ValueGetters.Objects
{
    public class HyperLinkValue
    {
        public string Url { get; }
        public string Description { get; }

        public HyperLinkValue(string url, string description)
        {
            Url = url;
            Description = description;
        }
    }
}
