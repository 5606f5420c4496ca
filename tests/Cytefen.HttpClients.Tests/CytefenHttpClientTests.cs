/*
 * Tests CytefenHttpClient and CytefenHttpClientProvider against a LocalServer whose handler the
 * test supplies for each request. The handler counts requests, holds them open, delays them, or
 * reads their bodies, so each test can observe retry on 429 with Retry-After, no retry on 404,
 * streaming, the per-host cap on concurrent requests, per-request timeouts and upload progress.
 * The last test checks that the provider caches one client per base url while asking its
 * IHttpClientProvider for only one HttpClient. Each server is disposed at the end of its test
 * through using var.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.Authentication.HttpClientProvider;
using Cytefen.HttpClients.Exceptions;
using Cytefen.HttpClients.NET.MessageHandlers.Progress;
using Xunit;

namespace Cytefen.HttpClients.Tests
{
    public class CytefenHttpClientTests
    {
        /// <summary>
        /// Each call wraps a new HttpClient whose base is the server root.
        /// </summary>
        private static CytefenHttpClient CreateClient(LocalServer server) =>
            new CytefenHttpClient(new HttpClient(), new Uri(server.Root));

        [Fact]
        public async Task ThrottledAnswerIsRetriedAfterRetryAfter()
        {
            var requests = 0;
            using var server = new LocalServer(async context =>
            {
                // Only the first request is throttled: it gets 429 with a one-second Retry-After,
                // and every later request gets 200.
                if (Interlocked.Increment(ref requests) == 1)
                {
                    context.Response.AddHeader("Retry-After", "1");
                    await LocalServer.WriteAsync(context, 429, "slow down");
                    return;
                }
                await LocalServer.WriteAsync(context, 200, "ok");
            });

            var stopwatch = Stopwatch.StartNew();
            var result = await CreateClient(server).GetStringAsync(server.Root + "throttled");

            Assert.Equal("ok", result);
            // Exactly two requests were made: the throttled one and a single retry.
            Assert.Equal(2, requests);
            // Retry-After is given in seconds, so the retry cannot come sooner than 1000 ms.
            Assert.True(stopwatch.ElapsedMilliseconds >= 1000, $"retried after {stopwatch.ElapsedMilliseconds} ms");
        }

        [Fact]
        public async Task ErrorAnswerBecomesExceptionWithCodeAndBodyWithoutRetry()
        {
            var requests = 0;
            using var server = new LocalServer(context =>
            {
                Interlocked.Increment(ref requests);
                return LocalServer.WriteAsync(context, 404, "<error>File Not Found</error>");
            });

            // A 404 becomes HttpRequestExceptionWithCode carrying both the status and the body.
            var exception = await Assert.ThrowsAsync<HttpRequestExceptionWithCode>(() => CreateClient(server).GetXElementAsync(server.Root + "missing"));

            Assert.Equal(404, exception.StatusCode);
            Assert.Equal("<error>File Not Found</error>", exception.ResponseBody);
            Assert.Contains("File Not Found", exception.Message);
            // A single request shows that error answers other than throttling are not retried.
            Assert.Equal(1, requests);
        }

        [Fact]
        public async Task StreamAnswerCanBeRead()
        {
            using var server = new LocalServer(context => LocalServer.WriteAsync(context, 200, "file body"));

            using var stream = await CreateClient(server).GetStreamAsync(server.Root + "file.txt");

            Assert.Equal("file body", new StreamReader(stream).ReadToEnd());
        }

        [Fact]
        public async Task AtMostFiveRequestsRunAtOnceForOneHost()
        {
            var running = 0;
            var maxRunning = 0;
            using var server = new LocalServer(async context =>
            {
                // Counts handlers running at the same time and records the peak; the 200 ms delay
                // keeps the requests overlapping.
                var now = Interlocked.Increment(ref running);
                lock (this) { maxRunning = Math.Max(maxRunning, now); }
                await Task.Delay(200);
                Interlocked.Decrement(ref running);
                await LocalServer.WriteAsync(context, 200, "<ok/>");
            });
            // Lift .NET Framework's own per-host connection limit, so only the client's throttler limits.
            FrameworkBurden.SimultaneousRequestsSetter.EnsureMaximumSimultaneousRequests(20);
            // One client shared by all twelve requests, so they go through the same throttler.
            var client = CreateClient(server);

            var results = await Task.WhenAll(Enumerable.Range(0, 12).Select(i => client.GetXElementAsync(server.Root + "item" + i)));

            Assert.All(results, element => Assert.Equal("ok", element.Name.LocalName));
            // The peak is at most 5 (the client's per-host limit) and at least 2, which shows the
            // requests really ran side by side.
            Assert.InRange(maxRunning, 2, 5);
        }

        [Fact]
        public async Task RequestTimeoutEndsTheRequest()
        {
            // Cancelled once the client has given up, so the handler stops waiting instead of
            // sitting out the full 5 s.
            using var release = new CancellationTokenSource();
            using var server = new LocalServer(async context =>
            {
                try { await Task.Delay(5000, release.Token); } catch (OperationCanceledException) { }
                await LocalServer.WriteAsync(context, 200, "late");
            });
            using var request = new HttpRequestMessage(HttpMethod.Get, server.Root + "slow");
            // The timeout is set on this request alone, at 300 ms.
            request.SetTimeout(TimeSpan.FromMilliseconds(300));

            var stopwatch = Stopwatch.StartNew();
            await Assert.ThrowsAsync<HttpRequestTimeoutException>(() => CreateClient(server).SendAsync(request));
            release.Cancel();

            // Well under the server's 5 s delay, so the client ended the request itself.
            Assert.True(stopwatch.ElapsedMilliseconds < 4000, $"took {stopwatch.ElapsedMilliseconds} ms");
        }

        [Fact]
        public async Task UploadReportsProgressAndSendsTheWholeBody()
        {
            // Starts at -1 so a body that never arrived can be told apart from an empty one.
            long received = -1;
            using var server = new LocalServer(async context =>
            {
                using var buffer = new MemoryStream();
                await context.Request.InputStream.CopyToAsync(buffer);
                received = buffer.Length;
                await LocalServer.WriteAsync(context, 200, "<done/>");
            });
            var body = new byte[300000];
            // A concurrent queue, because progress callbacks may come from a thread other than the
            // test's.
            var reports = new System.Collections.Concurrent.ConcurrentQueue<HttpProgressEventArgs>();
            using var request = new HttpRequestMessage(HttpMethod.Post, server.Root + "upload") { Content = new ByteArrayContent(body) };
            request.AddUploadProgressCallback(reports.Enqueue);

            using var response = await CreateClient(server).SendAsync(request);

            Assert.Equal(body.Length, received);
            // More than one report means progress was reported in steps, not only at the end.
            Assert.True(reports.Count > 1);
            Assert.Equal(100, reports.Last().ProgressPercentage);
            // The last report covers all 300000 bytes, matching the 100 percent figure.
            Assert.Equal(body.Length, reports.Last().BytesTransferred);
        }

        [Fact]
        public async Task ProviderHandsOutOneClientPerBaseUrlFromOneHttpClientPerHost()
        {
            // The server echoes the request path in the url attribute, so the test can see which
            // address was reached.
            using var server = new LocalServer(context => LocalServer.WriteAsync(context, 200, $"<web url=\"{context.Request.Url.AbsolutePath}\"/>"));
            var httpClientProvider = new CountingHttpClientProvider(server.Root);
            var provider = new CytefenHttpClientProvider(httpClientProvider, server.Root);

            var first = await provider.GetCytefenHttpClientAsync(server.Root + "sites/a?x=1");
            // Same path with a different query string gives the same cached client, because the
            // query is not part of the key; another path gives a new client.
            var again = await provider.GetCytefenHttpClientAsync(server.Root + "sites/a?y=2");
            var other = await provider.GetCytefenHttpClientAsync(server.Root + "sites/b");
            var web = await first.GetXElementAsync(first.BaseUri + "/_api/web");

            Assert.Same(first, again);
            Assert.NotSame(first, other);
            // All three clients were built from a single HttpClient for the one host.
            Assert.Equal(1, httpClientProvider.Calls);
            Assert.Equal(server.Root + "sites/a", first.BaseUri.ToString().TrimEnd('/'));
            // The relative request resolved against the client's base url and reached
            // /sites/a/_api/web.
            Assert.Equal("/sites/a/_api/web", (string) web.Attribute("url"));
        }

        /// <summary>
        /// Counts calls to GetHttpClientAsync and answers each with a new HttpClient based at the
        /// server root.
        /// </summary>
        private sealed class CountingHttpClientProvider : IHttpClientProvider
        {
            private readonly string _root;

            public CountingHttpClientProvider(string root) => _root = root;

            public int Calls { get; private set; }

            public Task<HttpClient> GetHttpClientAsync(string baseUrl)
            {
                Calls++;
                return Task.FromResult(new HttpClient { BaseAddress = new Uri(_root) });
            }
        }
    }
}
