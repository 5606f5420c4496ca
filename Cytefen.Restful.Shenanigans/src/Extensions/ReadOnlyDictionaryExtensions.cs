namespace Cytefen.Restful.Shenanigans.Extensions
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Extension methods for <see cref="IReadOnlyDictionary{TKey,TValue}"/>
    /// </summary>
    public static class ReadOnlyDictionaryExtensions
    {
        /// <summary>
        /// Returns the value for <paramref name="key"/> associated with the <paramref name="dict"/>
        /// </summary>
        /// <param name="dict">the dictionary</param>
        /// <param name="key">the key</param>
        /// <param name="defaultValue">default value</param>
        /// <returns>the associated value</returns>
        public static object GetValueOrDefault(this IReadOnlyDictionary<string, object> dict, string key, object defaultValue = null)
        {
            // A null dictionary, a blank key or a missing key all yield defaultValue rather than
            // throwing.
            if (dict is null || string.IsNullOrWhiteSpace(key) || !dict.ContainsKey(key)) return defaultValue;

            // A key that is present but maps to null also falls back to defaultValue.
            return dict[key] ?? defaultValue;
        }

        /// <summary>
        /// Returns the value for <paramref name="key"/> associated with the <paramref name="dict"/>
        /// </summary>
        /// <param name="dict">the dictionary</param>
        /// <param name="key">the key</param>
        /// <param name="defaultValue">default value</param>
        /// <returns>the associated value</returns>
        public static string GetValueOrDefaultAsString(this IReadOnlyDictionary<string, object> dict, string key, string defaultValue = null)
        {
            if (dict is null || string.IsNullOrWhiteSpace(key) || !dict.ContainsKey(key)) return defaultValue;

            // The fallback applies only to a null entry; a non-null value of any type is turned
            // into text by its own ToString.
            var value = dict[key] ?? defaultValue;
            return value?.ToString();
        }

        /// <summary>
        /// Returns the value for <paramref name="key"/> associated with the <paramref name="dict"/>
        /// </summary>
        /// <param name="dict">the dictionary</param>
        /// <param name="key">the key</param>
        /// <param name="defaultValue">default value</param>
        /// <returns>the associated value</returns>
        public static int? GetValueOrDefaultAsInt(this IReadOnlyDictionary<string, object> dict, string key, int? defaultValue = null)
        {
            if (dict is null || string.IsNullOrWhiteSpace(key) || !dict.ContainsKey(key)) return defaultValue;

            // Any stored value is read through its text, so a boxed long 5 and the string "5" both
            // parse; "5.0" or a value beyond int range gives defaultValue.
            var value = dict[key]?.ToString();
            if (value is null || !int.TryParse(value, out var result)) return defaultValue;

            return result;
        }

        /// <summary>
        /// Returns the value for <paramref name="key"/> associated with the <paramref name="dict"/>
        /// </summary>
        /// <param name="dict">the dictionary</param>
        /// <param name="key">the key</param>
        /// <param name="defaultValue">default value</param>
        /// <returns>the associated value</returns>
        public static bool GetValueOrDefaultAsBool(this IReadOnlyDictionary<string, object> dict, string key, bool defaultValue = false)
        {
            if (dict is null || string.IsNullOrWhiteSpace(key) || !dict.ContainsKey(key)) return defaultValue;

            // TryParse overwrites result with false when parsing fails, so an unparsable value
            // such as "yes" returns false, not defaultValue.
            var result = defaultValue;
            var value = dict[key]?.ToString();
            if (value != null)
            {
                // Parsing is case-insensitive and accepts only "True" or "False" text, so a stored
                // 1 reads as false.
                bool.TryParse(value, out result);
            }

            return result;
        }

        /// <summary>
        /// Returns the value for <paramref name="key"/> associated with the <paramref name="dict"/>
        /// </summary>
        /// <param name="dict">the dictionary</param>
        /// <param name="key">the key</param>
        /// <returns>the associated value</returns>
        public static Guid GetValueOrDefaultAsGuid(this IReadOnlyDictionary<string, object> dict, string key)
        {
            // Guid.Empty stands for both an absent and an unparsable value; callers cannot tell
            // these apart.
            if (dict is null || string.IsNullOrWhiteSpace(key) || !dict.ContainsKey(key)) return Guid.Empty;

            var result = Guid.Empty;
            var value = dict[key]?.ToString();
            if (value != null)
                _ = Guid.TryParse(value, out result);

            return result;
        }
    }
}
