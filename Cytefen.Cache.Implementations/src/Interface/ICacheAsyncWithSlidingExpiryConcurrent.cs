using System;
using System.Threading.Tasks;

namespace Cytefen.Cache.Interface
{
    /// <summary>
    /// Thread-safe async get-or-create with sliding and absolute expiry; the factory runs only on a miss.
    /// </summary>
    public interface ICacheAsyncWithSlidingExpiryConcurrent<TKey, TItem>
    {
        Task<TItem> GetCreateUpdate(TKey key, Func<Task<TItem>> createItem, TimeSpan slidingExpiration, TimeSpan absoluteExpiration);
        Task<TItem> GetCreateUpdate(TKey key, Func<Task<TItem>> createItem, TimeSpan slidingExpiration, TimeSpan absoluteExpiration, Func<Task<TItem>, Task<TItem>> updateItem);
        Task<bool> Remove(TKey key);
    }
}
