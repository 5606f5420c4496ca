/*
 * Keeps values in a per-instance MemoryCache with no expiry and hands each request to
 * SyncConcurrentCacheHelper with no-op lock callbacks, so concurrent calls are not serialized.
 */
using System;
using Cytefen.Cache.Interface;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Cache.Implementations
{
    public class CacheSyncWithoutExpiryImplementation<TKey, TItem> : ICacheSyncWithoutExpiry<TKey, TItem>
    {
        private readonly MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());

        private TItem CreateCacheFunc(object key, TItem newCacheItem)
        {
            return _cache.Set(key, newCacheItem);
        }

        private TItem UpdateCacheFunc(object key, TItem newCacheItem)
        {
            return _cache.Set(key, newCacheItem);
        }

        /// <summary>
        /// Returns empty delegates, so the helper's lock and unlock steps do nothing.
        /// </summary>
        private Action semaphoreAwaiter()
        {
            return () => { };
        }

        private Action semaphoreUnlocker()
        {
            return () => { };
        }

        /// <inheritdoc />
        public TItem GetCreateUpdate(TKey key, TItem createItem)
        {
            SyncConcurrentCacheHelper<TKey, TItem> he = new SyncConcurrentCacheHelper<TKey, TItem>();
            // Because val => val is passed as updateItem, a hit is not returned early: the helper
            // stores the same value again with Set, so key 5 holding "a" stays "a".
            return he.CheckCache(_cache, semaphoreAwaiter(), semaphoreUnlocker(), nci => CreateCacheFunc(key, nci),
                nci => UpdateCacheFunc(key, nci),
                key,
                () => createItem, val => val);
        }

        public TItem GetCreateUpdate(TKey key, TItem createItem, TItem updateItem)
        {
            SyncConcurrentCacheHelper<TKey, TItem> he = new SyncConcurrentCacheHelper<TKey, TItem>();
            // On a hit the cached value is replaced by updateItem whatever it was; on a miss
            // createItem is stored.
            return he.CheckCache(_cache, semaphoreAwaiter(), semaphoreUnlocker(), nci => CreateCacheFunc(key, nci),
                nci => UpdateCacheFunc(key, nci),
                key,
                () => createItem, _ => updateItem);
        }

        public bool Remove(TKey key)
        {
            _cache.Remove(key);
            // Returns true whether or not the key was present.
            return true;
        }

    }
}
