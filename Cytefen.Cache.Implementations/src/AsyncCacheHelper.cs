/*
 * Returns the cached item for a key, creating it on a miss or running it through an update
 * callback on a hit, with each write made between the supplied lock and unlock callbacks. The
 * create and update cache callbacks do the write, and what they return is what the caller gets
 * back.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Cache.Implementations
{
    public class AsyncCacheHelper<TKey, TItem>
    {
        public async Task<TItem> CheckCache(MemoryCache cache, Func<Task> semaphoreAwaiter, Func<Task> semaphoreUnlocker,
            TKey key,
            Func<TItem, TItem> createCache, Func<TItem, TItem> updateCache,
            Func<Task<TItem>> createItem, Func<Task<TItem>, Task<TItem>> updateItem)
        {
            // A hit with no update callback returns without taking the lock.
            if (cache.TryGetValue(key, out TItem cachedVersion))
            {
                if (updateItem != null)
                {
                    await semaphoreAwaiter().ConfigureAwait(false);

                    try
                    {
                        // Re-reads under the lock so the update sees any value written since the
                        // unlocked read; if the entry has gone meanwhile, the earlier copy is
                        // used.
                        cachedVersion = await updateItem(Task.FromResult(cache.TryGetValue(key, out TItem current) ? current : cachedVersion)).ConfigureAwait(false);
                        cachedVersion = updateCache(cachedVersion);
                    }
                    finally
                    {
                        await semaphoreUnlocker().ConfigureAwait(false);
                    }
                }

                return cachedVersion;
            }
            
            await semaphoreAwaiter().ConfigureAwait(false);

            try
            {
                // Second check after locking: another caller may have created the item while this
                // one waited, so only one creator runs when the lock serializes callers.
                if (cache.TryGetValue(key, out cachedVersion))
                {
                    if (updateItem != null)
                    {
                        cachedVersion = await updateItem(Task.FromResult(cachedVersion)).ConfigureAwait(false);
                        cachedVersion = updateCache(cachedVersion);
                    }
                }
                else
                {
                    cachedVersion = await createItem().ConfigureAwait(false);
                    cachedVersion = createCache(cachedVersion);
                }
            }
            finally
            {
                await semaphoreUnlocker().ConfigureAwait(false);
            }

            return cachedVersion;
        }
    }
}
