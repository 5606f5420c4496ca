/*
 * Wraps a CytefenMemoryCache as a typed store keyed by strings, passing keys through an optional
 * normalizer before each write and lookup except TryGetCacheEntry. Lookups by URL walk up the path
 * one trailing segment at a time until a stored key matches. Export turns live entries into
 * serializable items that carry the key and UTC expiry. Import feeds such items back through Add,
 * so the two form a round trip through a pair of mappers the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.MemoryCache;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Items;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching
{
    internal class InformationCache<TValue>
    {
        private readonly CytefenMemoryCache _cache;

        /// <summary>
        /// When null, keys are stored and looked up exactly as given.
        /// </summary>
        private readonly Func<string, string>? _keyNormalizer;

        public InformationCache(MemoryCacheOptions options, Func<string, string>? keyNormalizer = null)
        {
            _cache = new CytefenMemoryCache(options);
            _keyNormalizer = keyNormalizer;
        }

        /// <summary>
        /// Expires is an absolute point in time; Import passes in the UTC time that Export wrote
        /// out.
        /// </summary>
        public void Add(string key, TValue item, DateTime? expires = null)
        {
            key = _keyNormalizer?.Invoke(key) ?? key;
            var cacheEntryOptions = _cache.CreateEntry(key);
            cacheEntryOptions.AbsoluteExpiration = expires;
            cacheEntryOptions.Value = item;
            cacheEntryOptions.Size = 1;
            _cache.SetEntry(cacheEntryOptions);
        }

        public bool ContainsKey(string key)
        {
            object normalizedKey = _keyNormalizer?.Invoke(key) ?? key;
            return _cache.ContainsKey(normalizedKey);
        }

        /// <summary>
        /// Returns the underlying cache's hit flag unchanged; when the stored value is not a
        /// TValue, for example null, item comes back as default while the result can still be true.
        /// </summary>
        public bool TryGetValue(string key, out TValue item)
        {
            key = _keyNormalizer?.Invoke(key) ?? key;
            bool result = _cache.TryGetValue(key, out object value);
            if (value is TValue val)
            {
                item = val;

                return result;
            }

            item = default!;

            return result;
        }

        /// <summary>
        /// Uses the key as given, without normalizing; Export calls this with keys taken from Keys,
        /// which are already in stored form.
        /// </summary>
        public bool TryGetCacheEntry(string key, out CytefenMemoryCacheEntry entry)
        {
            return _cache.TryGetCacheEntry(key, out entry);
        }

        /// <summary>
        /// Removes the nearest stored match found by the prefix walk, which may be the URL itself
        /// or one of its ancestors, and returns false when no prefix matches.
        /// </summary>
        public bool TryRemoveCacheEntryByClosestMatch(string url)
        {
            url = _keyNormalizer?.Invoke(url) ?? url;

            string? key = TryGetClosestByUrlKeyWithResolvedUrlKey(url).Key;

            if (key == null)
            {
                return false;
            }

            _cache.Remove(key);

            return true;
        }

        /// <summary>
        /// A copied snapshot; keys that are not strings are left out.
        /// </summary>
        public ICollection<string> Keys => _cache.Keys.OfType<string>().ToList();

        /// <summary>
        /// Null values map to default; any other value is cast to TValue, and the cast throws if
        /// the type does not match.
        /// </summary>
        public ICollection<TValue?> Values => _cache.EntriesCollection
                                                    .Select(e => e.Value.Value == null ? default : (TValue?)e.Value.Value)
                                                    .ToList();

        public ICollection<CytefenMemoryCacheEntry> CacheEntries => _cache.EntriesCollection
                                                                       .Select(e => e.Value)
                                                                       .ToList();

        [CanBeNull]
        public TValue TryGetClosestByUrlKey(string url)
        {
            url = _keyNormalizer?.Invoke(url) ?? url;

            return TryGetClosestByUrlKeyWithResolvedUrlKey(url).Value;
        }

        public (string? Key, TValue? Value) TryGetClosestByUrlKeyWithResolvedUrlKey(string url)
        {
            while (url.Length > 0)
            {
                if (TryGetValue(url, out var result))
                {
                    return (url, result);
                }

                // A slash at position 0 counts as none, so "/sites" goes straight to the empty
                // string and ends the walk.
                url = url.LastIndexOf("/", StringComparison.Ordinal) > 0
                    ? url.Substring(0, url.LastIndexOf("/", StringComparison.CurrentCulture))
                    : string.Empty;
            }

            return default;
        }

        /// <summary>
        /// Works from a snapshot of Keys and skips a key whose entry is gone by the time it is
        /// read. Each value is cast to TValue before mapping, and the mapped item then gets the key
        /// and the expiry converted to UTC.
        /// </summary>
        public List<TExport> Export<TExport>(Func<TValue, TExport> mapper)
            where TExport : BaseSerializeItem
        {
            var result = new List<TExport>();

            foreach (string key in Keys)
            {
                if (TryGetCacheEntry(key, out var cacheEntry))
                {
                    var exportItem = mapper((TValue)cacheEntry.Value);

                    exportItem.Key = key;
                    exportItem.Expires = cacheEntry.AbsoluteExpiration?.UtcDateTime;

                    result.Add(exportItem);
                }
            }

            return result;
        }

        /// <summary>
        /// Null items throw before anything is added; each mapped item goes through Add, so its key
        /// is normalized again and its Expires becomes the new absolute expiration.
        /// </summary>
        public void Import<TExport>(IEnumerable<TExport> items, Func<TExport, TValue> mapper)
            where TExport : BaseSerializeItem
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            foreach (var item in items)
            {
                var cacheItem = mapper(item);

                Add(item.Key, cacheItem, item.Expires);
            }
        }
    }
}
