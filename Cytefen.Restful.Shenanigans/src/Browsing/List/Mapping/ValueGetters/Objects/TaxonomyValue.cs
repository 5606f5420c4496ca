/*
 * Taxonomy term read from JSON, with TermID mapped to Id and Label to Value.
 */
using Newtonsoft.Json;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Mapping.ValueGetters.Objects
{
    public class TaxonomyValue
    {
        [JsonProperty("TermID")]
        public string Id { get; set; }

        [JsonProperty("Label")]
        public string Value { get; set; }
    }
}
