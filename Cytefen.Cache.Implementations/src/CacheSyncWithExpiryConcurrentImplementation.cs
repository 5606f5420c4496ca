using System;
using System.Threading;
using Cytefen.Cache.Interface;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Cache.Implementations
{
    /// <summary>
    /// One semaphore with a count of one guards every key, so a create or update for one key holds
    /// up writers for all other keys in this instance.
    /// </summary>
    public class
        CacheSyncWithExpiryConcurrentImplementation<TKey, TItem> : ICacheSyncWithExpiryConcurrent<TKey, TItem>,
            ICacheSyncWithSlidingExpiryConcurrent<TKey, TItem>
    {
        private readonly MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());
        /// <summary>
        /// Initial count one makes this a mutual-exclusion lock; each Wait must be matched by
        /// exactly one Release, which the helper's finally blocks provide.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1);

        /// <summary>
        /// Cache function with concrete values
        /// </summary>
        /// <param name="key"></param>
        /// <param name="newCacheItem"></param>
        /// <param name="cacheEntryOptions"></param>
        /// <returns></returns>
        private TItem CreateCacheFunc(object key, TItem newCacheItem, MemoryCacheEntryOptions cacheEntryOptions)
        {
            return _cache.Set(key, newCacheItem, cacheEntryOptions);
        }

        /// <summary>
        /// Cache function with concrete values
        /// </summary>
        /// <param name="key"></param>
        /// <param name="newCacheItem"></param>
        /// <param name="ceo"></param>
        /// <returns></returns>
        private TItem UpdateCacheFunc(object key, TItem newCacheItem, MemoryCacheEntryOptions ceo)
        {
            return _cache.Set(key, newCacheItem, ceo);
        }

        private Action semaphoreAwaiter()
        {
            // Wait blocks the calling thread with no timeout, so a slow createItem or updateItem
            // stalls every other writer.
            return () => { _semaphoreSlim.Wait(); };
        }

        private Action semaphoreUnlocker()
        {
            return () => { _semaphoreSlim.Release(); };
        }

        /// <summary>
        /// Provide a function to retrieve a cache value
        /// </summary>
        /// <param name="key">Cache Key</param>
        /// <param name="createItem"></param>
        /// <param name="timeToLive">Relative dating based on when cache was created</param>
        /// <returns></returns>
        public TItem GetCreateUpdate(TKey key, Func<TItem> createItem, TimeSpan timeToLive)
        {
            // The entry expires a fixed span after it is stored; because the same options are
            // reused on update, each update restarts that span.
            var ceo = new MemoryCacheEntryOptions { AbsoluteExpirationRelativeToNow = timeToLive };
            SyncConcurrentCacheHelper<TKey, TItem> he = new SyncConcurrentCacheHelper<TKey, TItem>();
            // A null updateItem makes a cache hit return the stored value without taking the lock.
            return he.CheckCache(_cache, semaphoreAwaiter(), semaphoreUnlocker(), nci => CreateCacheFunc(key, nci, ceo),
                nci => UpdateCacheFunc(key, nci, ceo), key, createItem, null);
        }

        /// <summary>
        /// Provide a function to update/retrieve a cache value
        /// </summary>
        /// <param name="key">Cache Key</param>
        /// <param name="createItem"></param>
        /// <param name="updateItem"></param>
        /// <param name="timeToLive">Relative dating based on when cache was created</param>
        /// <returns></returns>
        public TItem GetCreateUpdate(TKey key, Func<TItem> createItem, TimeSpan timeToLive,
            Func<TItem, TItem> updateItem)
        {
            var ceo = new MemoryCacheEntryOptions { AbsoluteExpirationRelativeToNow = timeToLive };
            SyncConcurrentCacheHelper<TKey, TItem> he = new SyncConcurrentCacheHelper<TKey, TItem>();
            return he.CheckCache(_cache, semaphoreAwaiter(), semaphoreUnlocker(), nci => CreateCacheFunc(key, nci, ceo),
                nci => UpdateCacheFunc(key, nci, ceo), key, createItem, updateItem);
        }

        /// <summary>
        /// Provide a function to retrieve a cache value
        /// </summary>
        /// <param name="key">Cache Key</param>
        /// <param name="createItem"></param>
        /// <param name="slidingExpiration">Internal Cache Token Timing</param>
        /// <param name="absoluteExpiration">Cache Ttl</param>
        /// <param name="updateItem"></param>
        /// <returns></returns>
        public TItem GetCreateUpdate(TKey key, Func<TItem> createItem, TimeSpan slidingExpiration,
            TimeSpan absoluteExpiration, Func<TItem, TItem> updateItem = null)
        {
            // Sliding expiry is renewed on each read, but the absolute limit still caps the
            // lifetime; with a one-minute slide and a ten-minute limit, an entry read every thirty
            // seconds still goes after ten minutes.
            var ceo = new MemoryCacheEntryOptions
            {
                AbsoluteExpirationRelativeToNow = absoluteExpiration,
                SlidingExpiration = slidingExpiration
                //https://docs.microsoft.com/en-us/aspnet/core/performance/caching/memory?view=aspnetcore-2.1
                //https://stackoverflow.com/a/39224507
                //https://github.com/aspnet/Docs/blob/master/aspnetcore/performance/caching/memory.md
                //At a minimum, specify an absolute expiration time, a sliding expiration time, or both.
            };
            SyncConcurrentCacheHelper<TKey, TItem> he = new SyncConcurrentCacheHelper<TKey, TItem>();
            return he.CheckCache(_cache, semaphoreAwaiter(), semaphoreUnlocker(), nci => CreateCacheFunc(key, nci, ceo),
                nci => UpdateCacheFunc(key, nci, ceo), key, createItem, updateItem);
        }

        /// <summary>
        /// Removal does not take the semaphore, so it can run while a create or update for the same
        /// key is in progress.
        /// </summary>
        public bool Remove(TKey key)
        {
            _cache.Remove(key);
            return true;
        }

    }
}
