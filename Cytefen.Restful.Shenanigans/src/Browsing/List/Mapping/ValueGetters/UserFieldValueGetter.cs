/*
 * Reads a user field from an item row held as a dictionary and turns its JSON array into UserValue
 * objects.
 */
using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Browsing.List.Mapping.ValueGetters.Objects;
using Cytefen.Restful.Shenanigans.Information.Field;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Mapping.ValueGetters
{
    internal class UserFieldValueGetter
    {
        [CanBeNull]
        public static IReadOnlyList<UserValue> GetValue(IReadOnlyDictionary<string, object> item, FieldInformation fieldInformation)
        {
            var internalName = fieldInformation.InternalName;
            if (!item.ContainsKey(internalName))
                return null;

            // A missing key, a value that is not a JArray or an empty array gives null. Otherwise
            // the array is written back to JSON and deserialized, one user object per list
            // element.
            if ((item[internalName] as JArray)?.HasValues != true)
                return null;

            return JsonConvert.DeserializeObject<List<UserValue>>(item[internalName].ToString());
        }
    }
}
