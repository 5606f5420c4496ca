/*
 * Reads or writes a MemoryCache entry through caller-supplied store delegates using double-checked
 * locking: plain hits are served without the lock, and the awaiter and unlocker pair brackets
 * every write.
 */
using System;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Cache.Implementations
{
    public class SyncConcurrentCacheHelper<TKey, TItem>
    {
        public TItem CheckCache(MemoryCache cache, Action semaphoreAwaiter, Action semaphoreUnlocker,
            Func<TItem, TItem> createCache, Func<TItem, TItem> updateCache, TKey key, Func<TItem> createItem,
            Func<TItem, TItem> updateItem)
        {
            if (cache.TryGetValue(key, out TItem item))
            {
                if (updateItem == null)
                    return item;
                semaphoreAwaiter.Invoke();
                try
                {
                    // Rereads under the lock so the update builds on the latest value, falling
                    // back to the earlier read if the entry vanished meanwhile.
                    item = updateItem(cache.TryGetValue(key, out TItem current) ? current : item);
                    return updateCache(item);
                }
                finally
                {
                    semaphoreUnlocker.Invoke();
                }
            }

            semaphoreAwaiter.Invoke();
            try
            {
                //check again
                if (cache.TryGetValue(key, out item))
                {
                    // Another caller may have added the entry while this one waited, so it is
                    // returned or updated rather than recreated.
                    if (updateItem == null)
                        return item;
                    item = updateItem(item);
                    return updateCache(item);
                }

                item = createItem();
                return createCache(item);
            }
            finally
            {
                // Releases even when createItem or updateItem throws.
                semaphoreUnlocker.Invoke();
            }
        }
    }
}
