using System;
using System.Threading.Tasks;

namespace Cytefen.Cache.Interface
{
    /// <summary>
    /// Thread-safe get-or-create with an absolute time to live; the factory runs only on a miss.
    /// </summary>
    public interface ICacheSyncWithExpiryConcurrent<TKey, TItem>
    {
        TItem GetCreateUpdate(TKey key, Func<TItem> createItem, TimeSpan timeToLive);
        TItem GetCreateUpdate(TKey key, Func<TItem> createItem, TimeSpan timeToLive, Func<TItem, TItem> updateItem);
        bool Remove(TKey key);
    }
}
