/*
 * Sends requests through the retry handler wrapped around the concurrency-limit handler, against a
 * LocalServer. The server answers the first request with 503 and Retry-After of one second, and
 * answers every later one with 200. The test checks that the retry honours the delay. It then
 * checks that six parallel calls never exceed two at once, and that the server saw exactly eight
 * requests.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.HttpClients.NET.MessageHandlers;
using Xunit;

namespace Cytefen.HttpClients.Tests
{
    public class MessageHandlerTests
    {
        [Fact]
        public async Task SharePointPipelineRetriesThrottledAnswerAndLimitsRequestsInFlight()
        {
            var requests = 0;
            var running = 0;
            var maxRunning = 0;
            using var server = new LocalServer(async context =>
            {
                var now = Interlocked.Increment(ref running);
                // The maximum is read and written together under a lock, because two handlers can
                // finish Interlocked.Increment at the same moment.
                lock (this) { maxRunning = Math.Max(maxRunning, now); }
                // The 100 ms delay keeps requests overlapping, so the limit of two can actually be
                // reached and observed.
                await Task.Delay(100);
                Interlocked.Decrement(ref running);
                // The request count is taken after the delay, so "first" means the first request
                // to get past the delay.
                if (Interlocked.Increment(ref requests) == 1)
                {
                    context.Response.AddHeader("Retry-After", "1");
                    await LocalServer.WriteAsync(context, 503, "busy");
                    return;
                }
                await LocalServer.WriteAsync(context, 200, "ok");
            });
            FrameworkBurden.SimultaneousRequestsSetter.EnsureMaximumSimultaneousRequests(20);
            // Built as 007 builds its SharePoint handler chain.
            var handler = new WaitAndRetryOnThrottledHandler(new WaitAndRetryOnThrottledHandlerOptions { RateLimitWhenPercentageCapacityLeft = 10 }, null)
            {
                // The limiter sits inside the retry handler, so a retried request passes through
                // the limiter again.
                InnerHandler = new LimitSimultaneousRequestsHandler(new HttpClientHandler(), 2)
            };
            using var client = new HttpClient(handler) { BaseAddress = new Uri(server.Root) };

            var stopwatch = Stopwatch.StartNew();
            var first = await client.GetStringAsync("first");
            // Retry-After "1" means the retry must not start before 1000 ms have passed.
            Assert.True(stopwatch.ElapsedMilliseconds >= 1000, $"retried after {stopwatch.ElapsedMilliseconds} ms");
            var rest = await Task.WhenAll(Enumerable.Range(0, 6).Select(i => client.GetStringAsync("item" + i)));

            Assert.Equal("ok", first);
            Assert.All(rest, body => Assert.Equal("ok", body));
            // Eight is the throttled try, its retry and the six parallel items.
            Assert.Equal(8, requests);
            // This checks for exactly two rather than at most two. With six requests held for 100
            // ms each, both slots must fill.
            Assert.Equal(2, maxRunning);
        }
    }
}
