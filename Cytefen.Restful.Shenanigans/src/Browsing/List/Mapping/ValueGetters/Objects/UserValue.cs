/*
 * User field value deserialized from JSON with camel-case keys such as id, title, email and
 * jobTitle. The setters are internal, and Newtonsoft sets them through the JsonProperty
 * attributes.
 */
using Newtonsoft.Json;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Mapping.ValueGetters.Objects
{
    public class UserValue
    {
        /// <summary>
        /// Id is an int, so a JSON object without id leaves it 0.
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; internal set; }

        [JsonProperty("title")]
        public string Title { get; internal set; }

        [JsonProperty("value")]
        public string Value { get; internal set; }

        [JsonProperty("email")]
        public string Email { get; internal set; }

        [JsonProperty("sip")]
        public string Sip { get; internal set; }

        [JsonProperty("jobTitle")]
        public string JobTitle { get; internal set; }

        [JsonProperty("department")]
        public string Department { get; internal set; }

        [JsonProperty("picture")]
        public string Picture { get; internal set; }
    }
}
