/*
 * Caches items with no expiry in a private in-memory cache and passes creates and updates through
 * a single semaphore, so concurrent misses on one key run the factory once. Both overloads
 * delegate to the shared helper; only the one with an update callback rewrites existing entries.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.Cache.Interface;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Cache.Implementations
{
    public class CacheAsyncWithoutExpiryConcurrentImplementation<TKey, TItem> : ICacheAsyncWithoutExpiryConcurrent<TKey, TItem>
    {
        private readonly MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());
        /// <summary>
        /// One permit for the whole instance: writers for different keys also wait on each other.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1);

        private TItem CreateCacheFunc(object key, TItem newCacheItem)
        {
            // Set without entry options gives the item no expiry.
            return _cache.Set(key, newCacheItem);
        }
        
        private TItem UpdateCacheFunc(object key, TItem newCacheItem)
        {
            return _cache.Set(key, newCacheItem);
        }

        private Func<Task> semaphoreAwaiter()
        {
            return () => _semaphoreSlim.WaitAsync();
        }
        
        private Func<Task> semaphoreUnlocker()
        {
            return () =>
            {
                _semaphoreSlim.Release();
                return Task.CompletedTask;
            };
        }

        public async Task<TItem> GetCreateUpdate(TKey key, Func<Task<TItem>> createItem)
        {
            var ach = new AsyncCacheHelper<TKey, TItem>(); 

            return await ach.CheckCache(
                _cache,
                semaphoreAwaiter(),
                semaphoreUnlocker(),
                key,
                nci => CreateCacheFunc(key, nci),
                nci => UpdateCacheFunc(key, nci),
                createItem,
                null)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The update callback receives a completed task wrapping the current value, and its result
        /// overwrites the entry.
        /// </summary>
        public async Task<TItem> GetCreateUpdate(TKey key, Func<Task<TItem>> createItem, Func<Task<TItem>, Task<TItem>> updateItem)
        {
            var ach = new AsyncCacheHelper<TKey, TItem>(); 

            return await ach.CheckCache(
                    _cache,
                    semaphoreAwaiter(),
                    semaphoreUnlocker(),
                    key,
                    nci => CreateCacheFunc(key, nci),
                    nci => UpdateCacheFunc(key, nci),
                    createItem,
                    updateItem)
                .ConfigureAwait(false);
        }

        public Task<bool> Remove(TKey key)
        {
            // Runs outside the semaphore and always reports true.
            _cache.Remove(key);

            return Task.FromResult(true);
        }
    }
}
