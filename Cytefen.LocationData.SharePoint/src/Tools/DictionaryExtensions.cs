using System.Collections.Generic;

namespace Cytefen.LocationData.SharePoint.Tools
{
    internal static class DictionaryExtensions
    {
        /// <summary>
        /// Adds the value, or replaces the one already stored under the key.
        /// </summary>
        public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            dictionary[key] = value;
        }
    }
}
