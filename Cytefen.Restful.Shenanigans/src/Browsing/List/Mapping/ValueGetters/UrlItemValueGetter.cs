/*
 * Builds a HyperLinkValue from a URL field in an item row, taking the description from a companion
 * key named after the field with .desc appended.
 */
using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Browsing.List.Mapping.ValueGetters.Objects;
using Cytefen.Restful.Shenanigans.Information.Field;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Mapping.ValueGetters
{
    internal class UrlItemValueGetter
    {
        [CanBeNull]
        public static HyperLinkValue GetValue(IReadOnlyDictionary<string, object> item, FieldInformation fieldInformation)
        {
            var internalName = fieldInformation.InternalName;
            if (!item.ContainsKey(internalName))
                return null;

            // For a field named Link, the description is read from Link.desc and stays empty when
            // that key is absent.
            var descInternalName = internalName + ".desc";
            var description = string.Empty;
            if (item.ContainsKey(descInternalName))
            {
                description = item[descInternalName].ToString();
            }

            var url = item[internalName].ToString();
            // A present but blank URL gives null, even when a description exists.
            if (string.IsNullOrWhiteSpace(url))
                return null;

            return new HyperLinkValue(url, description);
        }
    }
}
