using System;
using System.Threading.Tasks;

namespace Cytefen.Cache.Interface
{
    /// <summary>
    /// Get-or-create with an absolute time to live; the value is passed in already built.
    /// </summary>
    public interface ICacheSyncWithExpiry<TKey, TItem>
    {
        TItem GetCreateUpdate(TKey key, TItem createItem, TimeSpan timeToLive);
        TItem GetCreateUpdate(TKey key, TItem createItem, TimeSpan timeToLive, TItem updateItem);
        bool Remove(TKey key);
    }
}
