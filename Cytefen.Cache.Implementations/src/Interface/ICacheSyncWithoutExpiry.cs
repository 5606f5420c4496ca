using System;
using System.Threading.Tasks;

namespace Cytefen.Cache.Interface
{
    /// <summary>
    /// Get-or-create without expiry; the value is passed in already built.
    /// </summary>
    public interface ICacheSyncWithoutExpiry<TKey, TItem>
    {
        TItem GetCreateUpdate(TKey key, TItem createItem);
        TItem GetCreateUpdate(TKey key, TItem createItem, TItem updateItem);
        bool Remove(TKey key);
    }
}
