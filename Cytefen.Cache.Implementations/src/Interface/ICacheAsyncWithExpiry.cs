using System;
using System.Threading.Tasks;

namespace Cytefen.Cache.Interface
{
    /// <summary>
    /// Async get-or-create with an absolute time to live; the value is passed in as a started task.
    /// </summary>
    public interface ICacheAsyncWithExpiry<TKey, TItem>
    {
        Task<TItem> GetCreateUpdate(TKey key, Task<TItem> createItem, TimeSpan timeToLive);
        Task<TItem> GetCreateUpdate(TKey key, Task<TItem> createItem, TimeSpan timeToLive, Task<TItem> updateItem);
        Task<bool> Remove(TKey key);
    }
}
