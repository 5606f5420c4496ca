using System;
using System.Threading.Tasks;

namespace Cytefen.Cache.Interface
{
    /// <summary>
    /// Thread-safe async get-or-create with an absolute time to live; the factory runs only on a miss.
    /// </summary>
    public interface ICacheAsyncWithExpiryConcurrent<TKey, TItem>
    {
        Task<TItem> GetCreateUpdate(TKey key, Func<Task<TItem>> createItem, TimeSpan timeToLive);
        Task<TItem> GetCreateUpdate(TKey key, Func<Task<TItem>> createItem, TimeSpan timeToLive, Func<Task<TItem>, Task<TItem>> updateItem);
        Task<bool> Remove(TKey key);
    }
}
