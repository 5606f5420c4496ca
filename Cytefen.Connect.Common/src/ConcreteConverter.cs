/*
 * Newtonsoft.Json converter that loads the current token as a JSON array and turns it into T, so
 * non-array input makes JArray.Load throw. Writing hands the value back to the serializer
 * unchanged, and CanConvert accepts every type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cytefen.Connect.Common
{
    public class ConcreteConverter<T> : JsonConverter
    {
        public override bool CanConvert(System.Type objectType) => true;

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            JArray array = JArray.Load(reader);
            return array.ToObject<T>(serializer);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
