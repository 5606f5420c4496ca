using System;
using System.Threading.Tasks;

namespace Cytefen.Cache.Interface
{
    /// <summary>
    /// Thread-safe async get-or-create without expiry; the factory runs only on a miss.
    /// </summary>
    public interface ICacheAsyncWithoutExpiryConcurrent<TKey, TItem>
    {
        Task<TItem> GetCreateUpdate(TKey key, Func<Task<TItem>> createItem);
        Task<TItem> GetCreateUpdate(TKey key, Func<Task<TItem>> createItem, Func<Task<TItem>, Task<TItem>> updateItem);
        Task<bool> Remove(TKey key);
    }
}
