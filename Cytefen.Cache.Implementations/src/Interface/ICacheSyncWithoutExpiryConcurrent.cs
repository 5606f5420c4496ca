using System;
using System.Threading.Tasks;

namespace Cytefen.Cache.Interface
{
    /// <summary>
    /// Thread-safe get-or-create without expiry; the factory runs only on a miss.
    /// </summary>
    public interface ICacheSyncWithoutExpiryConcurrent<TKey, TItem>
    {
        TItem GetCreateUpdate(TKey key, Func<TItem> createItem, Func<TItem, TItem> updateItem = null);
        bool Remove(TKey key);
    }
}
