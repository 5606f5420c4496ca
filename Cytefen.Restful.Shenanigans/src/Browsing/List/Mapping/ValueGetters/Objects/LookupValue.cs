/*
 * Lookup field value read from the JSON keys lookupId, lookupValue and isSecretFieldValue;
 * Newtonsoft fills the internal setters through JsonProperty.
 */
using Newtonsoft.Json;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Mapping.ValueGetters.Objects
{
    public class LookupValue
    {
        [JsonProperty("lookupId")]
        public int Id { get; internal set; }

        [JsonProperty("lookupValue")]
        public string Value { get; internal set; }

        [JsonProperty("isSecretFieldValue")]
        public bool IsSecretFieldValue { get; internal set; }
    }
}
