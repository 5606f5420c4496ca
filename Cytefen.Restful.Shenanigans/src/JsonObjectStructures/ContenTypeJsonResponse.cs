/*
 * Plain data holder for one content type entry in a list render response; every property,
 * including the lookup-fields flag, is kept as a string.
 */
namespace Cytefen.Restful.Shenanigans.JsonObjectStructures
{
    public class ContenTypeJsonResponse
    {
        public string Fields { get; set; }
        public string cTypeId { get; set; }
        public string contentTypeId { get; set; }
        public string description { get; set; }
        public string displayName { get; set; }
        public string iconUrl { get; set; }
        public string isLookupFields { get; set; }
        public string templateUrl { get; set; }
    }
}
