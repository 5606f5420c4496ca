/*
 * Keeps items in a private in-memory cache with absolute or sliding-plus-absolute expiry, and
 * passes every create and update through one semaphore so that concurrent callers asking for a
 * missing key run the factory once. Each public overload builds entry options from its time spans
 * and hands the cache, the lock callbacks and the write callbacks to the shared helper. The
 * overloads differ only in those options and in whether an update callback is passed. Without an
 * update callback, a hit is served without waiting on the semaphore.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.Cache.Interface;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Cache.Implementations
{
    public class CacheAsyncWithExpiryConcurrentImplementation<TKey, TItem> : ICacheAsyncWithExpiryConcurrent<TKey, TItem>,
        ICacheAsyncWithSlidingExpiryConcurrent<TKey, TItem>
    {
        private readonly MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());
        /// <summary>
        /// An initial count of 1 makes this a single lock for the whole instance across all keys,
        /// so a slow factory for one key delays writers of every other key.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1);

        private TItem CreateCacheFunc(object key, TItem newCacheItem, MemoryCacheEntryOptions cacheEntryOptions)
        {
            return _cache.Set(key, newCacheItem, cacheEntryOptions);
        }

        private TItem UpdateCacheFunc(object key, TItem newCacheItem, MemoryCacheEntryOptions cacheEntryOptions)
        {
            return _cache.Set(key, newCacheItem, cacheEntryOptions);
        }

        private Func<Task> semaphoreAwaiter()
        {
            return () => _semaphoreSlim.WaitAsync();
        }

        /// <summary>
        /// Release must follow a completed wait; the helper calls this only from finally blocks
        /// entered after the awaiter succeeded.
        /// </summary>
        private Func<Task> semaphoreUnlocker()
        {
            return () =>
            {
                _semaphoreSlim.Release();
                return Task.CompletedTask;
            };
        }

        public async Task<TItem> GetCreateUpdate(TKey key, Func<Task<TItem>> createItem, TimeSpan timeToLive)
        {
            // Options are built per call; with no update callback, only a miss writes, so a hit
            // keeps the original expiry.
            var ceo = new MemoryCacheEntryOptions { AbsoluteExpirationRelativeToNow = timeToLive };

            var ach = new AsyncCacheHelper<TKey, TItem>();;

            return await ach.CheckCache(
                _cache,
                semaphoreAwaiter(),
                semaphoreUnlocker(),
                key,
                nci => CreateCacheFunc(key, nci, ceo),
                nci => UpdateCacheFunc(key, nci, ceo),
                createItem,
                null)
                .ConfigureAwait(false);
        }

        public async Task<TItem> GetCreateUpdate(TKey key, Func<Task<TItem>> createItem, TimeSpan timeToLive, Func<Task<TItem>, Task<TItem>> updateItem)
        {
            // The time-to-live counts from each write, so an update restarts the entry's lifetime:
            // a 5-minute TTL updated at minute 4 now ends at minute 9.
            var ceo = new MemoryCacheEntryOptions { AbsoluteExpirationRelativeToNow = timeToLive };

            var ach = new AsyncCacheHelper<TKey, TItem>();

            return await ach.CheckCache(
                    _cache,
                    semaphoreAwaiter(),
                    semaphoreUnlocker(),
                    key,
                    nci => CreateCacheFunc(key, nci, ceo),
                    nci => UpdateCacheFunc(key, nci, ceo),
                    createItem,
                    updateItem)
                .ConfigureAwait(false);
        }

        public async Task<TItem> GetCreateUpdate(TKey key, Func<Task<TItem>> createItem, TimeSpan slidingExpiration, TimeSpan absoluteExpiration)
        {
            // Sliding expiry drops the entry after that long without access, but never later than
            // the absolute limit; with 1 minute sliding and 10 minutes absolute, an entry read
            // every 30 seconds lasts 10 minutes at most.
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
                    createItem,
                    null)
                .ConfigureAwait(false);
        }

        public async Task<TItem> GetCreateUpdate(TKey key, Func<Task<TItem>> createItem, TimeSpan slidingExpiration, TimeSpan absoluteExpiration, Func<Task<TItem>, Task<TItem>> updateItem)
        {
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
                    createItem,
                    updateItem)
                .ConfigureAwait(false);
        }

        public Task<bool> Remove(TKey key)
        {
            // Removes without taking the semaphore and reports true whether or not the key was
            // present.
            _cache.Remove(key);

            return Task.FromResult(true);
        }
    }
}
