using System;
using Cytefen.Cache.Interface;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Cache.Implementations
{
    /// <summary>
    /// Same expiry behaviour as the concurrent variant but without locking; the values are passed
    /// already built, so nothing is computed lazily.
    /// </summary>
    public class
        CacheSyncWithExpiryImplementation<TKey, TItem> : ICacheSyncWithExpiry<TKey, TItem>,
            ICacheSyncWithSlidingExpiry<TKey, TItem>
    {
        private readonly MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());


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
        /// <param name="cacheEntryOptions"></param>
        /// <returns></returns>
        private TItem UpdateCacheFunc(object key, TItem newCacheItem, MemoryCacheEntryOptions cacheEntryOptions)
        {
            return _cache.Set(key, newCacheItem, cacheEntryOptions);
        }

        private Action semaphoreAwaiter()
        {
            // Empty lock actions, so two threads that both miss may both store the value, and the
            // last Set wins.
            return () => { };
        }

        private Action semaphoreUnlocker()
        {
            return () => { };
        }

        /// <summary>
        /// Provide a function to retrieve a cache value
        /// </summary>
        /// <param name="key">Cache Key</param>
        /// <param name="createItem"></param>
        /// <param name="timeToLive">Relative dating based on when cache was created</param>
        /// <returns></returns>
        public TItem GetCreateUpdate(TKey key, TItem createItem, TimeSpan timeToLive)
        {
            // Relative to the moment of this call, so an update stores the entry with a fresh full
            // time to live.
            var ceo = new MemoryCacheEntryOptions
            {
                AbsoluteExpirationRelativeToNow = timeToLive
            };
            SyncConcurrentCacheHelper<TKey, TItem> he = new SyncConcurrentCacheHelper<TKey, TItem>();
            // createItem is an already built value, so any work to produce it has been done by the
            // caller even when the key is already cached.
            return he.CheckCache(_cache, semaphoreAwaiter(), semaphoreUnlocker(), nci => CreateCacheFunc(key, nci, ceo),
                nci => UpdateCacheFunc(key, nci, ceo), key, () => createItem, null);
        }

        /// <summary>
        /// Provide a function to update/retrieve a cache value
        /// </summary>
        /// <param name="key">Cache Key</param>
        /// <param name="createItem"></param>
        /// <param name="updateItem"></param>
        /// <param name="timeToLive">Relative dating based on when cache was created</param>
        /// <returns></returns>
        public TItem GetCreateUpdate(TKey key, TItem createItem, TimeSpan timeToLive, TItem updateItem)
        {
            var ceo = new MemoryCacheEntryOptions
            {
                AbsoluteExpirationRelativeToNow = timeToLive
            };
            SyncConcurrentCacheHelper<TKey, TItem> he = new SyncConcurrentCacheHelper<TKey, TItem>();
            // The update ignores the stored value and replaces it with updateItem, so a hit always
            // overwrites and renews the expiry.
            return he.CheckCache(_cache, semaphoreAwaiter(), semaphoreUnlocker(), nci => CreateCacheFunc(key, nci, ceo),
                nci => UpdateCacheFunc(key, nci, ceo), key, () => createItem, _ => updateItem);
        }

        /// <summary>
        /// Provide a function to retrieve a cache value
        /// </summary>
        /// <param name="key">Cache Key</param>
        /// <param name="createItem"></param>
        /// <param name="slidingExpiration">Internal Cache Token Timing</param>
        /// <param name="absoluteExpiration">Cache Ttl</param>
        /// <returns></returns>
        public TItem GetCreateUpdate(TKey key, TItem createItem, TimeSpan slidingExpiration,
            TimeSpan absoluteExpiration)
        {
            // Both limits apply; whichever comes first removes the entry.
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
            // Null update means a hit returns the stored value and leaves its expiry untouched.
            return he.CheckCache(_cache, semaphoreAwaiter(), semaphoreUnlocker(), nci => CreateCacheFunc(key, nci, ceo),
                nci => UpdateCacheFunc(key, nci, ceo), key, () => createItem, null);
        }

        /// <summary>
        /// Provide a function to retrieve a cache value
        /// </summary>
        /// <param name="key">Cache Key</param>
        /// <param name="createItem"></param>
        /// <param name="updateItem"></param>
        /// <param name="slidingExpiration">Internal Rolling Expiration</param>
        /// <param name="absoluteExpiration">Cache Ttl</param>
        /// <returns></returns>
        public TItem GetCreateUpdate(TKey key, TItem createItem, TimeSpan slidingExpiration,
            TimeSpan absoluteExpiration, TItem updateItem)
        {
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
            // Replaces any stored value with updateItem and restarts both the sliding and the
            // absolute span.
            return he.CheckCache(_cache, semaphoreAwaiter(), semaphoreUnlocker(), nci => CreateCacheFunc(key, nci, ceo),
                nci => UpdateCacheFunc(key, nci, ceo), key, () => createItem, _ => updateItem);
        }

        /// <summary>
        /// Always returns true; a missing key is not reported.
        /// </summary>
        public bool Remove(TKey key)
        {
            _cache.Remove(key);
            return true;
        }

    }
}
