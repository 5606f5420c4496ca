using System.Collections.Generic;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Extensions
{
  /// <summary>
  /// Lookups that never throw on a null dictionary, a blank key or a missing key.
  /// </summary>
  public static class DictionaryExtensions
  {
    /// <summary>
    /// Gets a value by its key or return default
    /// </summary>
    /// <param name="dict">Dictionary instance</param>
    /// <param name="key">Key in dictionary</param>
    /// <param name="defaultValue">Return value if no value found</param>
    /// <returns>Value or default</returns>
    [CanBeNull]
    public static object GetValueOrDefault([CanBeNull]this Dictionary<string, object> dict, [CanBeNull] string key, object defaultValue = null)
    {
      // A blank or whitespace key returns the default without a lookup, even if that key is
      // stored.
      if (dict == null || string.IsNullOrWhiteSpace(key) || !dict.ContainsKey(key))
      {
        return defaultValue;
      }

      // A stored null value also falls back to the default.
      return dict[key] ?? defaultValue;
    }

    /// <summary>
    /// Gets a value by its key or return default
    /// </summary>
    /// <param name="dict">Dictionary instance</param>
    /// <param name="key">Key in dictionary</param>
    /// <param name="defaultValue">Return value if no value found</param>
    /// <returns>Value or default</returns>
    [CanBeNull]
    public static string GetValueOrDefaultAsString([CanBeNull] this Dictionary<string, object> dict,
      [CanBeNull] string key,
      string defaultValue = null)
    {
      if (dict == null || string.IsNullOrWhiteSpace(key) || !dict.ContainsKey(key))
      {
        return defaultValue;
      }

      // A stored null is replaced by the default before ToString, so a null default gives null.
      object value = dict[key] ?? defaultValue;
      return value?.ToString();
    }

    /// <summary>
    /// Gets a value by its key or return default
    /// </summary>
    /// <param name="dict">Dictionary instance</param>
    /// <param name="key">Key in dictionary</param>
    /// <param name="defaultValue">Return value if no value found</param>
    /// <returns>Value or default</returns>
    public static int GetValueOrDefaultAsInt([CanBeNull] this Dictionary<string, object> dict,
      [CanBeNull] string key,
      int defaultValue = -1)
    {
      // A blank or whitespace key returns the default without a lookup, even if that key is
      // stored.
      if (dict == null || string.IsNullOrWhiteSpace(key) || !dict.ContainsKey(key))
      {
        return defaultValue;
      }

      int parsedValue = defaultValue;

      string stringValue = dict[key]?.ToString();
      if (stringValue != null)
      {
        // When parsing fails, TryParse sets parsedValue to 0, not to the default. For example
        // "abc" gives 0 and not -1.
        int.TryParse(stringValue, out parsedValue);
      }

      // A stored null skips parsing and keeps the default.
      return parsedValue;
    }

    /// <summary>
    /// Gets a value by its key or return default
    /// </summary>
    /// <param name="dict">Dictionary instance</param>
    /// <param name="key">Key in dictionary</param>
    /// <param name="defaultValue">Return value if no value found</param>
    /// <returns>Value or default</returns>
    public static bool GetValueOrDefaultAsBool([CanBeNull] this Dictionary<string, object> dict,
      [CanBeNull] string key,
      bool defaultValue = false)
    {
      // A blank or whitespace key returns the default without a lookup, even if that key is
      // stored.
      if (dict == null || string.IsNullOrWhiteSpace(key) || !dict.ContainsKey(key))
      {
        return defaultValue;
      }

      bool parsedValue = defaultValue;

      string stringValue = dict[key]?.ToString();
      if (stringValue != null)
      {
        // When parsing fails, TryParse sets parsedValue to false, even if the default is true.
        // Only "true" or "false" in any casing parse.
        bool.TryParse(stringValue, out parsedValue);
      }

      return parsedValue;
    }
  }
}
