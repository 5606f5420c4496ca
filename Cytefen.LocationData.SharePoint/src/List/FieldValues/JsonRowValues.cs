using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Cytefen.LocationData.SharePoint.List.FieldValues
{
    /// <summary>
    /// Lookup, user, taxonomy and multi-choice values come in the row as JSON arrays (or one JSON
    /// object); this reads them into typed lists.
    /// </summary>
    internal static class JsonRowValues
    {
        public static List<T> ToList<T>(object rawValue)
        {
            switch (rawValue)
            {
                case null:
                    return new List<T>();
                case JArray array:
                    return array.ToObject<List<T>>();
                case JObject item:
                    return new List<T> { item.ToObject<T>() };
                case string text when text.TrimStart().StartsWith("["):
                    return JArray.Parse(text).ToObject<List<T>>();
                case string text when text.TrimStart().StartsWith("{"):
                    return new List<T> { JObject.Parse(text).ToObject<T>() };
                case T value:
                    return new List<T> { value };
                default:
                    return new List<T>();
            }
        }
    }
}
