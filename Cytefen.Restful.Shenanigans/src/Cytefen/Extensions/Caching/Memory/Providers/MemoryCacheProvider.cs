using System;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Extensions.Caching.Memory.Providers
{
    /// <summary>
    /// <see cref="ICacheProvider"/> over a <see cref="IMemoryCache"/>.
    /// </summary>
    public class MemoryCacheProvider : ICacheProvider
    {
        private readonly IMemoryCache _cache;

        private readonly bool _countEntriesAsSizeOne;

        /// <param name="cache">the memory cache the entries go to</param>
        /// <param name="countEntriesAsSizeOne">whether each entry gets size 1, so a memory cache with a size limit counts entries</param>
        public MemoryCacheProvider(IMemoryCache cache, bool countEntriesAsSizeOne)
        {
            _cache = cache ?? throw new ArgumentNullException(nameof(cache));
            _countEntriesAsSizeOne = countEntriesAsSizeOne;
        }

        public ICacheEntry CreateEntry(object key)
        {
            var entry = _cache.CreateEntry(key);
            if (_countEntriesAsSizeOne) entry.Size = 1;
            return entry;
        }

        public bool TryGetValue(object key, out object value) => _cache.TryGetValue(key, out value);

        public void Remove(object key) => _cache.Remove(key);
    }
}
