using System.Threading.Tasks;
using Cytefen.Cache.Interface;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Cache.Implementations
{
    /// <summary>
    /// Keeps each value under its key with no expiry; items leave only through Remove or the
    /// cache's own memory compaction.
    /// </summary>
    public class CacheAsyncWithoutExpiryImplementation<TKey, TItem> : ICacheAsyncWithoutExpiry<TKey, TItem>
    {
        /// <summary>
        /// Each instance owns a private MemoryCache, so two instances never see each other's keys.
        /// </summary>
        private readonly MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());

        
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

        /// <summary>
        /// Returns a no-op task, so this class adds no locking and concurrent callers may both
        /// create an item.
        /// </summary>
        private System.Func<Task> semaphoreAwaiter()
        {
            return () => Task.CompletedTask;
        }

        private System.Func<Task> semaphoreUnlocker()
        {
            return () => Task.CompletedTask;
        }

        /// <summary>
        /// Provide a function to retrieve a cache value
        /// </summary>
        /// <param name="key"></param>
        /// <param name="createItem"></param>
        /// <returns></returns>
        public async Task<TItem> GetCreateUpdate(TKey key, Task<TItem> createItem)
        {
            AsyncCacheHelper<TKey, TItem> hf = new AsyncCacheHelper<TKey, TItem>();
            // The create delegate hands back the same Task object on every call, so a task that
            // has already run is awaited again rather than started anew.
            return await hf.CheckCache(_cache, semaphoreAwaiter(), semaphoreUnlocker(), key,
                nci => CreateCacheFunc(key, nci),
                nci => UpdateCacheFunc(key, nci), () => createItem,null)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Provide a function to retrieve and update a cache value
        /// </summary>
        /// <param name="key"></param>
        /// <param name="createItem"></param>
        /// <param name="updateItem"></param>
        /// <returns></returns>
        public async Task<TItem> GetCreateUpdate(TKey key, Task<TItem> createItem, Task<TItem> updateItem)
        {
            AsyncCacheHelper<TKey, TItem> hf = new AsyncCacheHelper<TKey, TItem>();
            return await hf.CheckCache(_cache, semaphoreAwaiter(), semaphoreUnlocker(), key,
                    nci => CreateCacheFunc(key, nci),
                    nci => UpdateCacheFunc(key, nci), () => createItem, _ => updateItem)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Always reports true, whether or not the key was present.
        /// </summary>
        public Task<bool> Remove(TKey key)
        {
            _cache.Remove(key);
            return Task.FromResult(true);
        }

    }
}
