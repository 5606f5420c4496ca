using System;
using System.Threading.Tasks;

namespace Cytefen.Cache.Interface
{
    /// <summary>
    /// Async get-or-create with sliding and absolute expiry; the value is passed in as a started task.
    /// </summary>
    public interface ICacheAsyncWithSlidingExpiry<TKey, TItem>
    {
        Task<TItem> GetCreateUpdate(TKey key, Task<TItem> createItem, TimeSpan slidingExpiration, TimeSpan absoluteExpiration);
        Task<TItem> GetCreateUpdate(TKey key, Task<TItem> createItem, TimeSpan slidingExpiration, TimeSpan absoluteExpiration, Task<TItem> updateItem);
        Task<bool> Remove(TKey key);
    }
}
