/*
 * Diffs two metadata dictionaries, usually taken from two item versions. It returns only the
 * properties whose values differ, keyed by name, each with its original and new value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cytefen.Restful.Shenanigans.Information.Item.Versions.Diff;
using Cytefen.Restful.Shenanigans.Information.Item.Versions.Interfaces;

namespace Cytefen.Restful.Shenanigans.Information.Item.Versions
{
    public static class ItemVersionInformationExtension
    {
        public static Dictionary<string, DiffValue> CompareMetadata(
            this IItemVersionInformation originalVersion,
            IItemVersionInformation newVersion)
        {
            if (originalVersion == null) throw new ArgumentNullException(nameof(originalVersion));
            if (newVersion == null) throw new ArgumentNullException(nameof(newVersion));

            var originalMetadata = originalVersion.Metadata;
            var newMetadata = newVersion.Metadata;

            return CompareMetadata(originalMetadata, newMetadata);
        }
        
        /// <summary>
        /// Iterates only the new dictionary's keys. A key present only in the original is ignored,
        /// while a key missing from the original throws. An empty result means every compared value
        /// matched.
        /// </summary>
        public static Dictionary<string, DiffValue> CompareMetadata(
            this IReadOnlyDictionary<string, object> originalMetadata,
            IReadOnlyDictionary<string, object> newMetadata)
        {
            if (originalMetadata == null) throw new ArgumentNullException(nameof(originalMetadata));
            if (newMetadata == null) throw new ArgumentNullException(nameof(newMetadata));
            
            var keys = newMetadata.Keys.ToList();
            var result = new Dictionary<string, DiffValue>();

            foreach (var key in keys)
            {
                if (!originalMetadata.ContainsKey(key)) throw new Exception($"Invalid compare values. Original missing key {key}");
                
                var originalValue = originalMetadata[key];
                var newValue = newMetadata[key];

                // Equality is decided by the shared metadata value comparer, so matching values
                // are left out of the result.
                if (!ValueEqualityComparer.MetadataItemValueComparer.Instance.Equals(originalValue, newValue))
                {
                    // Add cannot hit a duplicate, because the keys come from a single dictionary.
                    result.Add(key, new DiffValue(originalValue, newValue));
                }
            }

            return result;
        }
    }
}
