/*
 * Covers two caches. The isolated app cache's GetOrAddAsync must run one factory per key however
 * many callers wait, must keep nothing when a factory fails, and must read expiry only after the
 * factory completes. InformationCache answers a URL from the nearest cached parent URL, with keys
 * normalised first.
 */
using System;
using System.Threading.Tasks;
using Cytefen.Migrator.SharePoint.Common.Tools;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching;
using Cytefen.Restful.Shenanigans.Tools;
using Microsoft.Extensions.Caching.Memory;
using Xunit;

namespace Cytefen.Restful.Shenanigans.Tests
{
    /// <summary>
    /// The per-provider caches every operation provider is built on.
    /// </summary>
    public class CachingTests
    {
        [Fact]
        public async Task ConcurrentCallersShareOneFactoryRunAndAFailureIsNotKept()
        {
            var cache = CachingHelpers.CreateIsolatedMemoryAppCache();
            var runs = 0;
            // Holds the first factory open, so the second call arrives while the first is still
            // running.
            var gate = new TaskCompletionSource<int>();

            var first = cache.GetOrAddAsync("key", async ce => { runs++; return await gate.Task; });
            // If this factory ran it would bump runs and return -1; the asserts show it never
            // does.
            var second = cache.GetOrAddAsync("key", ce => { runs++; return Task.FromResult(-1); });
            gate.SetResult(7);

            Assert.Equal(7, await first);
            Assert.Equal(7, await second);
            Assert.Equal(1, runs);

            // A throwing factory passes its exception to the caller and leaves nothing under the
            // key, so the next call with a working factory runs and returns 3.
            await Assert.ThrowsAsync<InvalidOperationException>(() => cache.GetOrAddAsync<int>("bad", ce => throw new InvalidOperationException()));
            Assert.Equal(3, await cache.GetOrAddAsync("bad", ce => Task.FromResult(3)));
        }

        [Fact]
        public async Task AnExpirySetAfterTheFactoryAwaitsIsHonoured()
        {
            var cache = CachingHelpers.CreateIsolatedMemoryAppCache();

            await cache.GetOrAddAsync("digest", async ce =>
            {
                await Task.Yield();
                // The expiry is set after the await and already lies in the past. If the cache
                // read entry options before the factory finished, 1 would stay cached and the next
                // call would return it instead of 2.
                ce.AbsoluteExpiration = DateTimeOffset.UtcNow.AddMilliseconds(-1);
                return 1;
            });

            Assert.Equal(2, await cache.GetOrAddAsync("digest", ce => Task.FromResult(2)));
        }
    
        [Fact]
        public void UrlInformationIsFoundByTheClosestCachedParentAndExpires()
        {
            // Keys go through the same normaliser as in CacheKeysIgnoreCaseQueryAndTrailingSlash,
            // so case and trailing slashes do not matter.
            var cache = new InformationCache<string>(new MemoryCacheOptions(), UrlNormalization.NormalizeAbsoluteUrlForKeyUsage);
            cache.Add("https://127.0.0.1/sites/S/Docs/", "docs", DateTime.UtcNow.AddHours(1));
            cache.Add("https://127.0.0.1/sites/S/Old", "old", DateTime.UtcNow.AddSeconds(-1));

            // No entry exists for the file URL itself; the lookup climbs to the Docs entry.
            Assert.Equal("docs", cache.TryGetClosestByUrlKey("https://127.0.0.1/sites/s/docs/Folder/a.msg"));
            // The Old entry has already expired and no other parent is cached, so the result is
            // null.
            Assert.Null(cache.TryGetClosestByUrlKey("https://127.0.0.1/sites/s/old/a.msg"));

            // Removal also goes by closest parent: the Folder URL removes the Docs entry, so the
            // next lookup finds nothing.
            Assert.True(cache.TryRemoveCacheEntryByClosestMatch("https://127.0.0.1/sites/s/docs/Folder"));
            Assert.Null(cache.TryGetClosestByUrlKey("https://127.0.0.1/sites/s/docs/Folder/a.msg"));
        }
    }
}
