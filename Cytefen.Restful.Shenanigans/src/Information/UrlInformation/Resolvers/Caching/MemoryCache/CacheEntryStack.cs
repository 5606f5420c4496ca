/*
 * Immutable linked stack of cache entries: Push returns a new node pointing back at this one, and
 * older stacks stay valid. Peek reads only the top entry, and it is null on Empty.
 */
using System;
using Cytefen.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.MemoryCache
{
    // ReSharper disable once InconsistentNaming
    internal class CacheEntryStack
    {
        private CacheEntryStack()
        {
        }

        private CacheEntryStack(CacheEntryStack? previous, CytefenMemoryCacheEntry? entry)
        {
            // Only Empty may lack a previous node, so a null here is rejected.
            _previous = previous ?? throw new ArgumentNullException(nameof(previous));
            _entry = entry;
        }

        private readonly CacheEntryStack? _previous;
        private readonly CytefenMemoryCacheEntry? _entry;

        public CacheEntryStack Push(CytefenMemoryCacheEntry? c)
        {
            return new CacheEntryStack(this, c);
        }

        public CytefenMemoryCacheEntry? Peek()
        {
            return _entry;
        }
        
        public static CacheEntryStack Empty { get; } = new CacheEntryStack();
    }
}
