using System;
using System.Threading.Tasks;

namespace Cytefen.Cache.Interface
{
    /// <summary>
    /// Thread-safe get-or-create with sliding and absolute expiry; the factory runs only on a miss.
    /// </summary>
    public interface ICacheSyncWithSlidingExpiryConcurrent<TKey, TItem>
    {
        TItem GetCreateUpdate(TKey key, Func<TItem> createItem, TimeSpan slidingExpiration, TimeSpan absoluteExpiration, Func<TItem, TItem> updateItem = null);
        bool Remove(TKey key);
    }
}
