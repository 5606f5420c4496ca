/*
 * Holds a location's display name, URL, type string and optional nested sub-location, converted to
 * and from JSON with Newtonsoft.Json.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Cytefen.Location
{
    [DataContract]
    public class LocationObject
    {
        #region Constructors

        public LocationObject()
        {

        }

        public LocationObject(string displayName, string url, string locationType)
        {
            this.DisplayName = displayName;
            this.Url = url;
            this.LocationType = locationType;
        }

        #endregion

        /// <summary>
        /// Null, empty or whitespace-only input returns null without calling the deserializer; any
        /// other text must be valid JSON.
        /// </summary>
        public static LocationObject GetLocationFromString(string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
                return JsonConvert.DeserializeObject<LocationObject>(value);
            return null;
        }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string Url { get; set; }

        /// <summary>
        /// Each location can nest one more, so serializing writes the whole chain recursively.
        /// </summary>
        [DataMember]
        public LocationObject SubLocation { get; set; }

        [DataMember]
        public string LocationType { get; set; }

        public string SerializeToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Returns the same JSON as SerializeToJson, so logging or interpolating an instance prints
        /// its full serialized form.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
