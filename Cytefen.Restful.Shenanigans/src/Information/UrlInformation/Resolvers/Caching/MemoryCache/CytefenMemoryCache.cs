using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.MemoryCache
{
    /// <summary>
    /// A memory cache that, unlike <see cref="Microsoft.Extensions.Caching.Memory.MemoryCache"/>, lets
    /// its keys and entries be listed (to export and import them). Expired entries are dropped when
    /// they are read or listed.
    /// </summary>
    internal class CytefenMemoryCache
    {
        private readonly ConcurrentDictionary<object, CytefenMemoryCacheEntry> _entries =
            new ConcurrentDictionary<object, CytefenMemoryCacheEntry>();

        private readonly long? _sizeLimit;

        private readonly object _setLock = new object();

        public CytefenMemoryCache(MemoryCacheOptions options)
        {
            _sizeLimit = (options ?? throw new ArgumentNullException(nameof(options))).SizeLimit;
        }

        public CytefenMemoryCacheEntry CreateEntry(object key) => new CytefenMemoryCacheEntry(key);

        /// <summary>
        /// Stores the entry, replacing one with the same key. With a size limit, an entry without a
        /// size is refused, and one that does not fit is not stored.
        /// </summary>
        public void SetEntry(CytefenMemoryCacheEntry entry)
        {
            if (entry == null) throw new ArgumentNullException(nameof(entry));
            if (entry.IsExpired(DateTimeOffset.UtcNow))
            {
                Remove(entry.Key);
                return;
            }

            lock (_setLock)
            {
                if (_sizeLimit.HasValue)
                {
                    if (!entry.Size.HasValue)
                        throw new InvalidOperationException("Cache entries must have a Size when the cache has a SizeLimit.");

                    var usedByOthers = EntriesCollection.Where(e => !Equals(e.Key, entry.Key)).Sum(e => e.Value.Size ?? 0);
                    if (usedByOthers + entry.Size.Value > _sizeLimit.Value)
                        return;
                }

                _entries[entry.Key] = entry;
            }
        }

        public bool TryGetCacheEntry(object key, out CytefenMemoryCacheEntry entry)
        {
            if (_entries.TryGetValue(key, out entry))
            {
                if (!entry.IsExpired(DateTimeOffset.UtcNow))
                    return true;

                ((ICollection<KeyValuePair<object, CytefenMemoryCacheEntry>>) _entries)
                    .Remove(new KeyValuePair<object, CytefenMemoryCacheEntry>(key, entry));
            }

            entry = null!;
            return false;
        }

        public bool TryGetValue(object key, out object? value)
        {
            var found = TryGetCacheEntry(key, out var entry);
            value = found ? entry.Value : null;
            return found;
        }

        public bool ContainsKey(object key) => TryGetCacheEntry(key, out _);

        public void Remove(object key) => _entries.TryRemove(key, out _);

        public ICollection<object> Keys => EntriesCollection.Select(e => e.Key).ToList();

        /// <summary>
        /// The entries that have not expired, as a snapshot.
        /// </summary>
        public ICollection<KeyValuePair<object, CytefenMemoryCacheEntry>> EntriesCollection
        {
            get
            {
                var now = DateTimeOffset.UtcNow;
                var result = new List<KeyValuePair<object, CytefenMemoryCacheEntry>>();
                foreach (var pair in _entries)
                {
                    if (pair.Value.IsExpired(now))
                        ((ICollection<KeyValuePair<object, CytefenMemoryCacheEntry>>) _entries).Remove(pair);
                    else
                        result.Add(pair);
                }

                return result;
            }
        }
    }
}
