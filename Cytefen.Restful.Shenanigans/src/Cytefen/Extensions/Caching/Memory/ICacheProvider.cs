using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Extensions.Caching.Memory
{
    /// <summary>
    /// The store behind an <see cref="IAppCache"/>, with keys of any type.
    /// </summary>
    public interface ICacheProvider
    {
        /// <summary>
        /// A new entry for <paramref name="key"/>; it is stored when it is disposed.
        /// </summary>
        ICacheEntry CreateEntry(object key);

        bool TryGetValue(object key, out object value);

        void Remove(object key);
    }
}
