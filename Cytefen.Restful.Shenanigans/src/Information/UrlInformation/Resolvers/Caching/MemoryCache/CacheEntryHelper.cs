/*
 * Tracks which memory cache entry is current in each async flow by holding an immutable stack in
 * an AsyncLocal. EnterScope pushes an entry and returns a lease; disposing the lease puts back the
 * stack that was current before the push. Scopes should therefore be disposed in reverse order of
 * entry. Current reads the top of the stack.
 */
using System;
using System.Threading;
using Cytefen.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.MemoryCache
{
    /// <summary>
    /// Helps getting scoped on CacheEntries
    /// </summary>
    internal class CacheEntryHelper
    {
        internal static CacheEntryStack Scopes
        {
            get => _scopes.Value!;
            set => _scopes.Value = value!;
        }
        
        /// <summary>
        /// An AsyncLocal value flows into child tasks, but a value set inside a child does not flow
        /// back to the caller.
        /// </summary>
        private static readonly AsyncLocal<CacheEntryStack> _scopes = new AsyncLocal<CacheEntryStack>();
        
        // Used to restore AsyncLocal state to avoid leaks https://github.com/aspnet/Extensions/issues/708
        private sealed class ScopeLease : IDisposable
        {
            private readonly CacheEntryStack _cacheEntryStack;

            public ScopeLease(CacheEntryStack cacheEntryStack)
            {
                _cacheEntryStack = cacheEntryStack;
            }

            public void Dispose()
            {
                // Restores the captured stack rather than popping it, so the state returns to
                // exactly what it was before EnterScope.
                Scopes = _cacheEntryStack;
            }
        }

        internal static CytefenMemoryCacheEntry? Current => GetOrCreateScopes().Peek();

        internal static IDisposable EnterScope(CytefenMemoryCacheEntry entry)
        {
            var previousScopes = GetOrCreateScopes();
            var lease = new ScopeLease(previousScopes);
            // Push returns a new node and leaves previousScopes unchanged, so the lease can
            // restore it later.
            Scopes = previousScopes.Push(entry);

            return lease;
        }
        
        private static CacheEntryStack GetOrCreateScopes()
        {
            var current = Scopes;
            if (current != null)
            {
                return current;
            }
            
            // On first use in a flow, Empty is stored, and Current returns null because Empty
            // holds no entry.
            current = CacheEntryStack.Empty;

            Scopes = current;
            return current;
        }
    }
}
