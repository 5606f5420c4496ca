/*
 * Creates IAppCache instances backed by a MemoryCache. One helper builds a fresh MemoryCache
 * shared with no other cache, and the other wraps a cache the caller supplies.
 */
using Cytefen.Extensions.Caching.Memory;
using Cytefen.Extensions.Caching.Memory.Providers;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using System;
using CommunityToolkit.Diagnostics;

namespace Cytefen.Restful.Shenanigans.Tools
{
    internal static class CachingHelpers
    {
        [Pure, NotNull]
        public static IAppCache CreateIsolatedMemoryAppCache()
        {
            return WrapMemoryCacheInAppCache(new MemoryCache(new MemoryCacheOptions()));
        }

        [Pure, NotNull]
        public static IAppCache WrapMemoryCacheInAppCache([NotNull] IMemoryCache memoryCache)
        {
            Guard.IsNotNull(memoryCache);

            // The Lazy creates the MemoryCacheProvider only when its Value is first read, so the
            // Guard above is what rejects a null cache at call time.
            return new CachingService(new Lazy<ICacheProvider>(() =>
            {
                return new MemoryCacheProvider(memoryCache, true);
            }), true);
        }
    }
}
