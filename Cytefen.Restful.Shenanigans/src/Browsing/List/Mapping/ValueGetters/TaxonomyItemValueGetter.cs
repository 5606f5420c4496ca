/*
 * Reads a taxonomy field from an item row held as a dictionary and turns its JSON array into
 * TaxonomyValue objects.
 */
using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Browsing.List.Mapping.ValueGetters.Objects;
using Cytefen.Restful.Shenanigans.Information.Field;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Mapping.ValueGetters
{
    internal class TaxonomyItemValueGetter
    {
        [CanBeNull]
        public static IReadOnlyList<TaxonomyValue> GetValue(IReadOnlyDictionary<string, object> item, FieldInformation fieldInformation)
        {
            var internalName = fieldInformation.InternalName;
            if (!item.ContainsKey(internalName))
                return null;

            // A missing key, a value that is not a JArray or an empty array gives null. Otherwise
            // the array is written back to JSON text and deserialized, so one term object yields a
            // one-element list.
            if ((item[internalName] as JArray)?.HasValues != true)
                return null;

            return JsonConvert.DeserializeObject<List<TaxonomyValue>>(item[internalName].ToString());
        }
    }
}
