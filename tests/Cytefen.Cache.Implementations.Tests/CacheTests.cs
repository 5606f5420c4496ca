/*
 * Pins down how the cache implementations behave through GetCreateUpdate and Remove. The
 * concurrent variants run a key's factory once while its entry is fresh and share that result
 * among all callers. They run it again after expiry or removal, and apply an optional update
 * function to the stored value instead of creating a new one. A read renews a sliding expiry, but
 * only up to an absolute cap. The plain and without-expiry variants take ready values instead of
 * factories and keep the first value until an update value or a removal replaces it. Timings rest
 * on real sleeps, so the asserted ranges leave room for scheduling.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Cytefen.Cache.Implementations.Tests
{
    public class CacheTests
    {
        /// <summary>
        /// One-second lifetime; the tests sleep 1500 ms so that an entry made with it has surely
        /// expired.
        /// </summary>
        private static readonly TimeSpan Short = TimeSpan.FromMilliseconds(1000);

        [Fact]
        public void SyncConcurrentCreatesOncePerKeyWhileFreshAndAgainAfterExpiry()
        {
            var cache = new CacheSyncWithExpiryConcurrentImplementation<string, string>();
            var calls = 0;
            // Numbers each factory run, so a returned value tells which run made it: v1 for the
            // first, v2 for the second.
            string Create() => "v" + Interlocked.Increment(ref calls);

            // Twenty parallel callers ask for the same key while the factory sleeps 20 ms, which
            // widens their overlap. All must get v1, so the factory may run only once for k.
            var values = Enumerable.Range(0, 20).AsParallel().Select(_ => cache.GetCreateUpdate("k", () => { Thread.Sleep(20); return Create(); }, TimeSpan.FromMinutes(1))).ToList();
            Assert.All(values, v => Assert.Equal("v1", v));
            // A new key gets its own entry, so this is the second factory run, v2.
            Assert.Equal("v2", cache.GetCreateUpdate("other", Create, Short));

            // 1500 ms is longer than Short, so other has expired, while k, made with one minute,
            // is still fresh.
            Thread.Sleep(1500);
            Assert.Equal("v3", cache.GetCreateUpdate("other", Create, Short));
            // With an update function, the fresh v3 becomes v3! without a factory run. The v4
            // below confirms that only three runs came before it.
            Assert.Equal("v3!", cache.GetCreateUpdate("other", Create, Short, v => v + "!"));
            Assert.True(cache.Remove("k"));
            Assert.Equal("v4", cache.GetCreateUpdate("k", Create, TimeSpan.FromMinutes(1)));
        }

        [Fact]
        public void SlidingExpiryIsRenewedByReadsButCappedByAbsoluteExpiry()
        {
            var cache = new CacheSyncWithExpiryConcurrentImplementation<int, int>();
            var calls = 0;
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();
            var readsBeforeRebuild = 0;

            // Read every 100 ms: the 600 ms slide never runs out, but the 1800 ms cap does.
            while (cache.GetCreateUpdate(1, () => ++calls, TimeSpan.FromMilliseconds(600), TimeSpan.FromMilliseconds(1800)) == 1 && stopwatch.ElapsedMilliseconds < 6000)
            {
                // Counts the reads that still returned the first value.
                readsBeforeRebuild++;
                Thread.Sleep(100);
            }

            // One run at the start and one after the 1800 ms cap; renewing the 600 ms slide alone
            // would never rebuild the entry.
            Assert.Equal(2, calls);
            // The rebuild should come near 1800 ms; the range allows for sleep drift and stays
            // well below the 6000 ms loop limit.
            Assert.InRange(stopwatch.ElapsedMilliseconds, 1700, 4000);
            Assert.True(readsBeforeRebuild >= 6);
        }

        [Fact]
        public async Task AsyncConcurrentCallersShareOneValueAndExpiryRebuildsIt()
        {
            var cache = new CacheAsyncWithExpiryConcurrentImplementation<string, int>();
            var calls = 0;
            // The 30 ms delay keeps the ten callers below overlapping.
            async Task<int> Create() { await Task.Delay(30); return Interlocked.Increment(ref calls); }

            // All ten tasks get 1, so concurrent callers share one factory run.
            var values = await Task.WhenAll(Enumerable.Range(0, 10).Select(_ => cache.GetCreateUpdate("k", Create, Short)));
            Assert.All(values, v => Assert.Equal(1, v));

            await Task.Delay(1500);
            // The expired entry is rebuilt by the second run; this call uses a 500 ms slide under
            // a one-second cap.
            Assert.Equal(2, await cache.GetCreateUpdate("k", Create, TimeSpan.FromMilliseconds(500), Short));
            // The update function receives the stored 2 as a task, giving 12. A new factory run
            // would have given 13.
            Assert.Equal(12, await cache.GetCreateUpdate("k", Create, Short, async v => await v + 10));
        }

        [Fact]
        public async Task PlainAndWithoutExpiryVariantsKeepTheFirstValueUntilUpdatedOrRemoved()
        {
            var syncPlain = new CacheSyncWithExpiryImplementation<string, string>();
            Assert.Equal("a", syncPlain.GetCreateUpdate("k", "a", TimeSpan.FromMinutes(1)));
            // A fresh entry keeps a and ignores the new value b.
            Assert.Equal("a", syncPlain.GetCreateUpdate("k", "b", TimeSpan.FromMinutes(1)));
            // The fourth argument is an update value, and it replaces a with c.
            Assert.Equal("c", syncPlain.GetCreateUpdate("k", "b", TimeSpan.FromMinutes(1), "c"));

            var syncNoExpiry = new CacheSyncWithoutExpiryImplementation<string, string>();
            Assert.Equal("a", syncNoExpiry.GetCreateUpdate("k", "a"));
            Assert.Equal("a", syncNoExpiry.GetCreateUpdate("k", "b"));
            Assert.True(syncNoExpiry.Remove("k"));
            // After a successful Remove, the key is free again and b is stored.
            Assert.Equal("b", syncNoExpiry.GetCreateUpdate("k", "b"));

            var syncNoExpiryConcurrent = new CacheSyncWithoutExpiryConcurrentImplementation<string, string>();
            Assert.Equal("a", syncNoExpiryConcurrent.GetCreateUpdate("k", () => "a"));
            // The update function works on the stored a, not on the factory's b.
            Assert.Equal("a!", syncNoExpiryConcurrent.GetCreateUpdate("k", () => "b", v => v + "!"));

            var asyncPlain = new CacheAsyncWithExpiryImplementation<string, string>();
            Assert.Equal("a", await asyncPlain.GetCreateUpdate("k", Task.FromResult("a"), TimeSpan.FromMinutes(1)));
            Assert.Equal("a", await asyncPlain.GetCreateUpdate("k", Task.FromResult("b"), TimeSpan.FromMinutes(1)));

            var asyncNoExpiry = new CacheAsyncWithoutExpiryImplementation<string, string>();
            Assert.Equal("a", await asyncNoExpiry.GetCreateUpdate("k", Task.FromResult("a")));
            // The second task counts only for a missing key; the third replaces the stored value.
            Assert.Equal("c", await asyncNoExpiry.GetCreateUpdate("k", Task.FromResult("b"), Task.FromResult("c")));

            var asyncNoExpiryConcurrent = new CacheAsyncWithoutExpiryConcurrentImplementation<string, string>();
            Assert.Equal("a", await asyncNoExpiryConcurrent.GetCreateUpdate("k", () => Task.FromResult("a")));
            Assert.True(await asyncNoExpiryConcurrent.Remove("k"));
            Assert.Equal("b", await asyncNoExpiryConcurrent.GetCreateUpdate("k", () => Task.FromResult("b")));
        }
    }
}
