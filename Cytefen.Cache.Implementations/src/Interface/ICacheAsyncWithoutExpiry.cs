using System;
using System.Threading.Tasks;

namespace Cytefen.Cache.Interface
{
    /// <summary>
    /// Async get-or-create without expiry; the value is passed in as a started task.
    /// </summary>
    public interface ICacheAsyncWithoutExpiry<TKey, TItem>
    {
        Task<TItem> GetCreateUpdate(TKey key, Task<TItem> createItem);
        Task<TItem> GetCreateUpdate(TKey key, Task<TItem> createItem, Task<TItem> updateItem);
        Task<bool> Remove(TKey key);
    }
}
