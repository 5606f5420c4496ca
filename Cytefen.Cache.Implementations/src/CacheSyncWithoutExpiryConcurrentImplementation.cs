using System;
using System.Threading;
using Cytefen.Cache.Interface;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Cache.Implementations
{
    /// <summary>
    /// Serializes create and update through one semaphore per instance so that concurrent misses on
    /// a key build the item only once.
    /// </summary>
    public class CacheSyncWithoutExpiryConcurrentImplementation<TKey, TItem> : ICacheSyncWithoutExpiryConcurrent<TKey, TItem>
    {
        private readonly MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());
        /// <summary>
        /// Count of one gives a single writer at a time across all keys.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1);
        /// <summary>
        /// Cache function with concrete values
        /// </summary>
        /// <param name="key"></param>
        /// <param name="newCacheItem"></param>
        /// <returns></returns>
        private TItem CreateCacheFunc(object key, TItem newCacheItem)
        {
            return _cache.Set(key, newCacheItem);
        }

        /// <summary>
        /// Cache function with concrete values
        /// </summary>
        /// <param name="key"></param>
        /// <param name="newCacheItem"></param>
        /// <returns></returns>
        private TItem UpdateCacheFunc(object key, TItem newCacheItem)
        {
            return _cache.Set(key, newCacheItem);
        }

        private Action semaphoreAwaiter()
        {
            // Blocking wait; an exception from createItem still releases the lock through the
            // helper's finally.
            return () => { _semaphoreSlim.Wait(); };
        }

        private Action semaphoreUnlocker()
        {
            return () => { _semaphoreSlim.Release(); };
        }

        /// <summary>
        /// Provide a function to retrieve a cache value
        /// </summary>
        /// <param name="key"></param>
        /// <param name="createItem"></param>
        /// <param name="updateItem"></param>
        /// <returns></returns>
        public TItem GetCreateUpdate(TKey key, Func<TItem> createItem, Func<TItem, TItem> updateItem = null)
        {
            SyncConcurrentCacheHelper<TKey, TItem> sy = new SyncConcurrentCacheHelper<TKey, TItem>();
            // With updateItem left null, a cached value is returned without taking the lock.
            return sy.CheckCache(_cache, semaphoreAwaiter(), semaphoreUnlocker(), nci => CreateCacheFunc(key, nci),
                nci => UpdateCacheFunc(key, nci),
                key,
                createItem, updateItem);
        }

        /// <summary>
        /// Provide a function to remove the cache item.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Remove(TKey key)
        {
            _cache.Remove(key);
            return true;
        }

    }
}
