/*
 * Keeps one value or one task per key over an ICacheProvider. GetOrAdd stores a Lazy<T> and
 * GetOrAddAsync a LazyTask<T>. Each is committed to the store before its factory runs, so callers
 * arriving meanwhile find it and share one run; Add writes a plain value. The lock covers only the
 * look-up-and-create step, and factories run outside it. After a factory, a relative expiration it
 * set is made absolute, and a failure removes the entry: always for GetOrAdd, and for tasks only
 * with removeFailedTasks.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Extensions.Caching.Memory
{
    /// <summary>
    /// <see cref="IAppCache"/> over an <see cref="ICacheProvider"/>. Factories are stored as lazy values
    /// under a lock, so concurrent callers of one key share one evaluation (one value, or one task).
    /// </summary>
    public class CachingService : IAppCache
    {
        /// <summary>
        /// Read on every call through CacheProvider, so the first call that touches the store
        /// creates it.
        /// </summary>
        private readonly Lazy<ICacheProvider> _cacheProvider;

        private readonly bool _removeFailedTasks;

        /// <summary>
        /// Guards the look-up-then-create step of Add and both GetOrAdd methods; TryGetValue and
        /// Remove do not take it.
        /// </summary>
        private readonly object _locker = new object();

        /// <param name="cacheProvider">the store, created on first use</param>
        /// <param name="removeFailedTasks">whether a task that ends faulted or cancelled is dropped from the cache, so the next call runs the factory again</param>
        public CachingService(Lazy<ICacheProvider> cacheProvider, bool removeFailedTasks)
        {
            _cacheProvider = cacheProvider ?? throw new ArgumentNullException(nameof(cacheProvider));
            _removeFailedTasks = removeFailedTasks;
        }

        private ICacheProvider CacheProvider => _cacheProvider.Value;

        public void Add<T>(object key, T item, DateTimeOffset expires)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (_locker)
            {
                // The entry reaches the store when it is disposed at the end of the using block.
                using (var entry = CacheProvider.CreateEntry(key))
                {
                    entry.AbsoluteExpiration = expires;
                    entry.Value = item;
                }
            }
        }

        public void Add<T>(object key, T item, TimeSpan timeToLive) => Add(key, item, DateTimeOffset.UtcNow + timeToLive);

        public bool TryGetValue<T>(object key, out T value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (CacheProvider.TryGetValue(key, out var stored))
            {
                switch (stored)
                {
                    case T item:
                        value = item;
                        return true;
                    case Lazy<T> lazy:
                        value = lazy.Value;
                        return true;
                }
            }

            value = default;
            return false;
        }

        public T GetOrAdd<T>(object key, Func<ICacheEntry, T> addItemFactory)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (addItemFactory == null) throw new ArgumentNullException(nameof(addItemFactory));

            object stored;
            Lazy<T> added = null;
            lock (_locker)
            {
                // A value of another type counts as absent and is replaced: e.g. an int under the
                // key, then GetOrAdd<string>, gives a new entry.
                if (!CacheProvider.TryGetValue(key, out stored) || !(stored is T || stored is Lazy<T>))
                {
                    var entry = CacheProvider.CreateEntry(key);
                    added = new Lazy<T>(() =>
                    {
                        var result = addItemFactory(entry);
                        // Runs after the factory, so a relative expiration the factory set counts
                        // from when the value was made.
                        SetAbsoluteExpirationFromRelative(entry);
                        return result;
                    });
                    entry.Value = added;
                    // Committing the still-unevaluated Lazy lets later callers find it and wait on
                    // its one evaluation.
                    entry.Dispose();
                    stored = added;
                }
            }

            try
            {
                return stored is Lazy<T> lazy ? lazy.Value : (T) stored;
            }
            catch
            {
                // Only the creating caller removes the entry. Callers already holding the Lazy
                // rethrow the exception it keeps, and the next call after removal runs the factory
                // again.
                if (added != null) CacheProvider.Remove(key);
                throw;
            }
        }

        public Task<T> GetOrAddAsync<T>(object key, Func<ICacheEntry, Task<T>> addItemFactory)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (addItemFactory == null) throw new ArgumentNullException(nameof(addItemFactory));

            object stored;
            ICacheEntry entry = null;
            lock (_locker)
            {
                // Values from Add or GetOrAdd also count as hits, so synchronous and asynchronous
                // access can share a key.
                if (!CacheProvider.TryGetValue(key, out stored) ||
                    !(stored is LazyTask<T> || stored is Task<T> || stored is T || stored is Lazy<T>))
                {
                    entry = CacheProvider.CreateEntry(key);
                    var newEntry = entry;
                    stored = new LazyTask<T>(() => addItemFactory(newEntry));
                    entry.Value = stored;
                    entry.Dispose();
                }
            }

            switch (stored)
            {
                // entry is set only for the call that created it, and that caller alone gets the
                // wrapper that fixes expiration and handles failure; callers finding an existing
                // LazyTask get its raw task.
                case LazyTask<T> lazyTask when entry != null:
                    return AwaitAddedAsync(key, entry, lazyTask);
                case LazyTask<T> lazyTask:
                    return lazyTask.Task;
                case Task<T> task:
                    return task;
                case Lazy<T> lazy:
                    return Task.FromResult(lazy.Value);
                default:
                    return Task.FromResult((T) stored);
            }
        }

        private async Task<T> AwaitAddedAsync<T>(object key, ICacheEntry entry, LazyTask<T> lazyTask)
        {
            try
            {
                // Reading Task starts the factory; a null task is thrown as a failure and reaches
                // the catch.
                var task = lazyTask.Task ?? throw new InvalidOperationException("The cache factory returned no task.");
                // This call catches a relative expiration the factory set before its first await,
                // and the one after the await catches one set later, because each call clears the
                // relative value.
                SetAbsoluteExpirationFromRelative(entry);
                var result = await task.ConfigureAwait(false);
                SetAbsoluteExpirationFromRelative(entry);
                return result;
            }
            catch
            {
                // Without removeFailedTasks the faulted task stays cached, and later callers get
                // the same failure until the entry expires or is removed.
                if (_removeFailedTasks) CacheProvider.Remove(key);
                throw;
            }
        }

        public void Remove(object key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            CacheProvider.Remove(key);
        }

        /// <summary>
        /// The task of an async factory, started by the first caller that asks for it.
        /// </summary>
        private sealed class LazyTask<T>
        {
            private readonly object _lock = new object();
            private Func<Task<T>> _factory;
            private Task<T> _task;

            public LazyTask(Func<Task<T>> factory)
            {
                _factory = factory;
            }

            public Task<T> Task
            {
                get
                {
                    lock (_lock)
                    {
                        // _factory is cleared before the call, so it runs at most once even if it
                        // throws; the lock makes concurrent first readers wait for that call.
                        if (_factory != null)
                        {
                            var factory = _factory;
                            _factory = null;
                            try
                            {
                                _task = factory();
                            }
                            catch (Exception e)
                            {
                                // A synchronous throw becomes a faulted task, so readers see it
                                // the same way as an asynchronous failure.
                                _task = System.Threading.Tasks.Task.FromException<T>(e);
                            }
                        }

                        return _task;
                    }
                }
            }
        }

        /// <summary>
        /// A relative expiration set by a factory after the entry was stored is turned into an
        /// absolute one, which the store checks on every read.
        /// </summary>
        private static void SetAbsoluteExpirationFromRelative(ICacheEntry entry)
        {
            // E.g. 24 hours relative, set by a factory that finished at time t, becomes
            // AbsoluteExpiration t + 24 h with the relative value cleared, so a repeated call
            // leaves it alone.
            if (entry.AbsoluteExpirationRelativeToNow is TimeSpan relative)
            {
                entry.AbsoluteExpiration = DateTimeOffset.UtcNow + relative;
                entry.AbsoluteExpirationRelativeToNow = null;
            }
        }
    }
}
