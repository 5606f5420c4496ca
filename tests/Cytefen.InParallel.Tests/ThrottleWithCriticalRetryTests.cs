/*
 * Exercises ThrottleWithCriticalRetryAsync. The first test makes one input ask for a 300 ms retry
 * pause and checks that calls started during that pause wait as well. It also checks that the
 * parallelism never goes above two. The second test shows that an exception thrown by the main
 * function is retried only when the exception callback says so, and is rethrown otherwise.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.InParallel.Throttling;
using Xunit;

namespace Cytefen.InParallel.Tests
{
    public class ThrottleWithCriticalRetryTests
    {
        [Fact]
        public async Task RetryPausesEveryCallerAndParallelismStaysWithinLimit()
        {
            var running = 0;
            var maxRunning = 0;
            var calls = 0;
            // Each call counts how many are running and records the peak with InterlockedMax, then
            // holds its slot for 30 ms.
            var throttler = new ThrottleWithCriticalRetryAsync<int, int>(
                maximumParallelism: 2,
                throttlerMainFunction: async input =>
                {
                    var now = Interlocked.Increment(ref running);
                    InterlockedMax(ref maxRunning, now);
                    Interlocked.Increment(ref calls);
                    await Task.Delay(30);
                    Interlocked.Decrement(ref running);
                    return input;
                },
                // Input 0 is "throttled" on its first try only, with a 300 ms critical pause.
                throttlerShouldRetryFunction: (input, result, tryNumber) =>
                    Task.FromResult(new RetryInformation(input == 0 && tryNumber == 1, TimeSpan.FromMilliseconds(300))));

            var first = throttler.ExecuteAsync(0);
            // The 100 ms wait lets input 0 finish its first 30 ms try and enter its 300 ms pause
            // before the others are submitted.
            await Task.Delay(100);
            // Input 0's pause runs until about 330 ms after start, and timing begins at about 100
            // ms. The others should therefore wait about 230 ms, and the 150 ms bound leaves room
            // for timer jitter.
            var stopwatch = Stopwatch.StartNew();
            var others = await Task.WhenAll(throttler.ExecuteAsync(1), throttler.ExecuteAsync(2), throttler.ExecuteAsync(3));

            Assert.Equal(0, await first);
            Assert.Equal(new[] { 1, 2, 3 }, others);
            Assert.True(stopwatch.ElapsedMilliseconds >= 150, $"others did not wait for the pause: {stopwatch.ElapsedMilliseconds} ms");
            // Five calls are input 0 twice, because its first try is retried, plus inputs 1, 2 and
            // 3 once each.
            Assert.Equal(5, calls);
            Assert.True(maxRunning <= 2);
        }

        [Fact]
        public async Task ExceptionIsRetriedOnlyWhenAskedAndOtherwiseRethrown()
        {
            var tries = 0;
            var throttler = new ThrottleWithCriticalRetryAsync<string, string>(
                1,
                input => ++tries < 3 ? throw new TimeoutException(input) : Task.FromResult("done"),
                (input, result, tryNumber) => Task.FromResult(new RetryInformation(false, default)),
                (input, exception, tryNumber) => Task.FromResult(new RetryInformation(input == "retry", TimeSpan.Zero)));

            Assert.Equal("done", await throttler.ExecuteAsync("retry"));
            Assert.Equal(3, tries);

            tries = 0;
            // For "no" the exception callback declines, so the first TimeoutException surfaces and
            // tries stays at 1.
            await Assert.ThrowsAsync<TimeoutException>(() => throttler.ExecuteAsync("no"));
            Assert.Equal(1, tries);
        }

        /// <summary>
        /// Lock-free maximum. The loop stops when value is not larger than the current target, or
        /// when CompareExchange finds the target unchanged and swaps it. For example, if target
        /// goes from 1 to 3 between the read and the swap of value 2, the next pass sees 3 and
        /// stops.
        /// </summary>
        private static void InterlockedMax(ref int target, int value)
        {
            int current;
            while (value > (current = Volatile.Read(ref target)) &&
                   Interlocked.CompareExchange(ref target, value, current) != current)
            {
            }
        }
    }
}
