/*
 * Offers the same cache-with-expiry operations as the concurrent variant, but the lock callbacks
 * complete at once, so nothing serializes callers and two misses on one key can both write.
 * Factories arrive as tasks rather than delegates: the caller has already started them, and the
 * helper only awaits the one its branch needs, so the other still runs. Each public overload
 * builds entry options from its time spans and delegates to the shared helper, which owns the hit,
 * miss and update logic.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Cytefen.Cache.Interface;

namespace Cytefen.Cache.Implementations
{
    public class CacheAsyncWithExpiryImplementation<TKey, TItem> : ICacheAsyncWithExpiry<TKey, TItem>,
        ICacheAsyncWithSlidingExpiry<TKey, TItem>
    {
        private readonly MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());

        private TItem CreateCacheFunc(object key, TItem newCacheItem, MemoryCacheEntryOptions cacheEntryOptions)
        {
            return _cache.Set(key, newCacheItem, cacheEntryOptions);
        }

        private TItem UpdateCacheFunc(object key, TItem newCacheItem, MemoryCacheEntryOptions ceo)
        {
            return _cache.Set(key, newCacheItem, ceo);
        }

        /// <summary>
        /// Both lock callbacks are no-ops, so the helper's locking steps cost nothing here; its
        /// re-check after the lock step still runs but guards nothing.
        /// </summary>
        private Func<Task> semaphoreAwaiter()
        {
            return () => Task.CompletedTask;
        }

        private Func<Task> semaphoreUnlocker()
        {
            return () => Task.CompletedTask;
        }

        /// <summary>
        /// A hit leaves the existing entry and its expiry unchanged, since no update callback is
        /// given.
        /// </summary>
        public async Task<TItem> GetCreateUpdate(TKey key,  Task<TItem> createItem, TimeSpan timeToLive)
        {
            var ceo = new MemoryCacheEntryOptions { AbsoluteExpirationRelativeToNow = timeToLive };

            var ach = new AsyncCacheHelper<TKey, TItem>();

            return await ach.CheckCache(
                    _cache,
                    semaphoreAwaiter(),
                    semaphoreUnlocker(),
                    key, 
                    nci => CreateCacheFunc(key, nci, ceo), 
                    nci => UpdateCacheFunc(key, nci, ceo),
                    () => createItem, 
                    null)
                .ConfigureAwait(false);
        }

        public async Task<TItem> GetCreateUpdate(TKey key, Task<TItem> createItem, TimeSpan timeToLive, Task<TItem> updateItem)
        {
            var ceo = new MemoryCacheEntryOptions { AbsoluteExpirationRelativeToNow = timeToLive };

            var ach = new AsyncCacheHelper<TKey, TItem>();

            // The update lambda ignores the current cached value; whatever the update task yields
            // replaces the entry and restarts the time-to-live.
            return await ach.CheckCache(
                    _cache,
                    semaphoreAwaiter(),
                    semaphoreUnlocker(),
                    key, 
                    nci => CreateCacheFunc(key, nci, ceo), 
                    nci => UpdateCacheFunc(key, nci, ceo),
                    () => createItem, 
                    _ => updateItem)
                .ConfigureAwait(false);
        }

        public async Task<TItem> GetCreateUpdate(TKey key, Task<TItem> createItem, TimeSpan slidingExpiration, TimeSpan absoluteExpiration)
        {
            // The sliding window is bounded by the absolute expiry, which is measured from each
            // write.
            var ceo = new MemoryCacheEntryOptions
            {
                AbsoluteExpirationRelativeToNow = absoluteExpiration,
                SlidingExpiration = slidingExpiration
            };

            var ach = new AsyncCacheHelper<TKey, TItem>();

            return await ach.CheckCache(
                    _cache,
                    semaphoreAwaiter(),
                    semaphoreUnlocker(),
                    key, 
                    nci => CreateCacheFunc(key, nci, ceo), 
                    nci => UpdateCacheFunc(key, nci, ceo),
                    () => createItem, 
                    null)
                .ConfigureAwait(false);
        }

        public async Task<TItem> GetCreateUpdate(TKey key, Task<TItem> createItem, TimeSpan slidingExpiration, TimeSpan absoluteExpiration, Task<TItem> updateItem)
        {
            var ceo = new MemoryCacheEntryOptions
            {
                AbsoluteExpirationRelativeToNow = absoluteExpiration,
                SlidingExpiration = slidingExpiration
            };

            var ach = new AsyncCacheHelper<TKey, TItem>();

            // On a hit, the update task's result is stored with these options, resetting both the
            // sliding window and the absolute deadline.
            return await ach.CheckCache(
                    _cache,
                    semaphoreAwaiter(),
                    semaphoreUnlocker(),
                    key, 
                    nci => CreateCacheFunc(key, nci, ceo), 
                    nci => UpdateCacheFunc(key, nci, ceo),
                    () => createItem, 
                    _ => updateItem)
                .ConfigureAwait(false);
        }

        public Task<bool> Remove(TKey key)
        {
            // Removal returns true unconditionally, even for an absent key.
            _cache.Remove(key);

            return Task.FromResult(true);
        }
    }
}
