using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Extensions.Caching.Memory
{
    /// <summary>
    /// A get-or-add cache with keys of any type: the factory for a key runs once, and every caller
    /// asking for that key meanwhile gets the same value (or the same task).
    /// </summary>
    public interface IAppCache
    {
        /// <summary>
        /// Stores <paramref name="item"/> under <paramref name="key"/> until <paramref name="expires"/>, replacing what was there.
        /// </summary>
        void Add<T>(object key, T item, DateTimeOffset expires);

        /// <summary>
        /// Stores <paramref name="item"/> under <paramref name="key"/> for <paramref name="timeToLive"/> from now, replacing what was there.
        /// </summary>
        void Add<T>(object key, T item, TimeSpan timeToLive);

        bool TryGetValue<T>(object key, out T value);

        /// <summary>
        /// The cached value, or the result of <paramref name="addItemFactory"/>, which may set the
        /// expiration on the entry it is given. A factory that throws leaves nothing cached.
        /// </summary>
        T GetOrAdd<T>(object key, Func<ICacheEntry, T> addItemFactory);

        /// <summary>
        /// As <see cref="GetOrAdd{T}"/>, for a task; the entry may also be given its expiration after
        /// the factory's first await.
        /// </summary>
        Task<T> GetOrAddAsync<T>(object key, Func<ICacheEntry, Task<T>> addItemFactory);

        void Remove(object key);
    }
}
