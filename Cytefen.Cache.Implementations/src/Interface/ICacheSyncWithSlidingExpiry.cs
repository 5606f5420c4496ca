using System;
using System.Threading.Tasks;

namespace Cytefen.Cache.Interface
{
    /// <summary>
    /// Get-or-create with sliding and absolute expiry; the value is passed in already built.
    /// </summary>
    public interface ICacheSyncWithSlidingExpiry<TKey, TItem>
    {
        TItem GetCreateUpdate(TKey key, TItem createItem, TimeSpan slidingExpiration, TimeSpan absoluteExpiration);
        TItem GetCreateUpdate(TKey key, TItem createItem, TimeSpan slidingExpiration, TimeSpan absoluteExpiration, TItem updateItem);
        bool Remove(TKey key);
    }
}
