using System;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;
using Cytefen.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Extensions
{
  /// <summary>
  /// Lookups that fall back to shorter path prefixes when an exact cache key is missing.
  /// </summary>
  internal static class MemoryCacheExtensions
  {
    [CanBeNull]
    public static T TryGetClosestMatchByPath<T>(this IMemoryCache cache, [NotNull] string key)
    {
      var (_, result) = cache.TryGetClosestMatchByPathIncludeResolvedKey<T>(key);
      return result;
    }

    /// <summary>
    /// Tries the key, then shorter prefixes by removing the last "/segment". For example "a/b/c"
    /// tries "a/b" and then "a". Returns (null, default) if nothing matches.
    /// </summary>
    public static (string resolvedKey, T result) TryGetClosestMatchByPathIncludeResolvedKey<T>(
      this IMemoryCache cache, [NotNull] string key)
    {
      while (key.Length > 0)
      {
        T result;
        if (cache.TryGetValue(key, out result))
        {
          return (key, result);
        }

        // A key whose last '/' is at index 0 or missing ends the search. This means "/a" is tried
        // but "" never is.
        key = key.LastIndexOf("/", StringComparison.Ordinal) > 0 ? key.Substring(0, key.LastIndexOf("/", StringComparison.CurrentCulture)) : string.Empty;
      }

      return (default, default);
    }
    
    [CanBeNull]
    public static T TryGetClosestMatchByPath<T>(this IAppCache cache, [NotNull] string key)
    {
      var (_, result) = cache.TryGetClosestMatchByPathIncludeResolvedKey<T>(key);
      return result;
    }

    /// <summary>
    /// Same search as the IMemoryCache version above, applied to IAppCache.
    /// </summary>
    public static (string resolvedKey, T result) TryGetClosestMatchByPathIncludeResolvedKey<T>(
      this IAppCache cache, [NotNull] string key)
    {
      while (key.Length > 0)
      {
        T result;
        if (cache.TryGetValue(key, out result))
        {
          return (key, result);
        }

        // A key whose last '/' is at index 0 or missing ends the search. This means "/a" is tried
        // but "" never is.
        key = key.LastIndexOf("/", StringComparison.Ordinal) > 0 ? key.Substring(0, key.LastIndexOf("/", StringComparison.CurrentCulture)) : string.Empty;
      }

      return (default, default);
    }
  }
}
