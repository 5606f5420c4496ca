/*
 * Wraps an HttpClient so that GET, POST and raw sends all pass through a per-host throttler that
 * caps concurrent calls and retries throttled responses after a delay. Each public method builds
 * or accepts an HttpRequestMessage and goes to SendAsyncWithThrottlingAndRetryCoreAsync. That
 * method resolves the host against BaseUri, takes that host's throttler from a static cache shared
 * by all instances, and hands it an HttpRequestContext. The throttler is built with three static
 * callbacks: one sends a clone of the request, one decides on retries from the response, and one
 * decides on retries from an exception. Non-success responses and timeouts come back to the caller
 * as exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Diagnostics;
using Cytefen.HttpClients.Exceptions;
using Cytefen.HttpClients.FrameworkBurden;
using Cytefen.InParallel.Random;
using Cytefen.InParallel.Throttling;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;

namespace Cytefen.HttpClients
{
    /// <summary>
    /// Makes HttpRequests to a baseUri with throttling and retrying
    /// </summary>
    [PublicAPI]
    public class CytefenHttpClient : IDisposable
    {
        /// <summary>
        /// Cached throttlers expire 30 minutes after creation, not after last use. The next request
        /// for that host then creates a fresh throttler, while requests already running keep the
        /// instance they fetched.
        /// </summary>
        private static readonly TimeSpan DefaultTimeToLive = TimeSpan.FromMinutes(30);

        /// <summary>
        /// Both retry callbacks throw MaximumRetryAttemptedException once tryNumber exceeds this
        /// value, rather than returning a no-retry answer.
        /// </summary>
        private static readonly int MaxNumberOfRetriesWhenThrottled = 6;
        /// <summary>
        /// This bound and the maximum below set the random base delay used when no Retry-After
        /// delta is available. DetermineDelayInMilliseconds multiplies that base by tryNumber, so a
        /// base of 45000 on try 3 waits 135000 ms.
        /// </summary>
        private static readonly int MinimumDelayInMillisecondsWhenThrottled = 30000;
        private static readonly int MaximumDelayInMillisecondsWhenThrottled = 60000;
        /// <summary>
        /// Added to a Retry-After delta: a header of 5 seconds gives a wait of 5200 ms.
        /// </summary>
        private static readonly int ExtraWaitAddedToRetryAfterHeader = 200;

        /// <summary>
        /// Used as each throttler's maximumParallelism and also passed to
        /// SimultaneousRequestsSetter in the static constructor.
        /// </summary>
        private static readonly int MaxNumberOfSimultaneousRequests = 5;

        /// <summary>
        /// Only 429 and 503 lead to a retry. Every other non-success status goes straight to the
        /// exception path in the core send method.
        /// </summary>
        [NotNull]
        private static readonly HashSet<int> StatusCodesIndicatingThrottled = new HashSet<int>(new [] { 429, 503 });

        /// <summary>
        /// Static, so every CytefenHttpClient sending to the same host shares one throttler and
        /// the five-call limit counts across all instances.
        /// </summary>
        [NotNull]
        private static readonly IMemoryCache ThrottlerLookup = new MemoryCache(new OptionsWrapper<MemoryCacheOptions>(new MemoryCacheOptions()));

        /// <summary>
        /// The constructor forces its Timeout to infinite. Dispose leaves it alone; only
        /// ActuallyDispose disposes it.
        /// </summary>
        [NotNull]
        private readonly HttpClient _innerClient;

        [NotNull]
        private readonly ILogger _logger;
        /// <summary>
        /// When true, a TaskCanceledException from a send is retried on the same delay schedule as
        /// a throttled response without Retry-After. Because the property is static, the setting
        /// affects every instance at once.
        /// </summary>
        public static bool RetryOnExceptionsCodeSmellVersion { get; set; }

        /// <summary>
        /// Used when the constructor gets no timeout and the request carries none of its own.
        /// </summary>
        private static readonly TimeSpan DefaultTimeoutFallback = TimeSpan.FromSeconds(100.0);

        /// <summary>
        /// Completed tasks returned when a response has null Content, so callers receive an empty
        /// result instead of a null task. This one serves streams, and the two below serve strings
        /// and byte arrays.
        /// </summary>
        [NotNull]
        private static readonly Task<Stream> NullStreamTask =
            Task.FromResult<Stream>(Stream.Null);

        [NotNull]
        private static readonly Task<string> EmptyStringTask =
            Task.FromResult<string>(string.Empty);

        [NotNull]
        private static readonly Task<byte[]> EmptyByteArrayTask =
            Task.FromResult<byte[]>(Array.Empty<byte>());

        /// <summary>
        /// Runs once per process, before the first use of the class.
        /// </summary>
        static CytefenHttpClient()
        {
            SimultaneousRequestsSetter.EnsureMaximumSimultaneousRequests(MaxNumberOfSimultaneousRequests);
        }

        /// <summary>
        /// The BaseUri
        /// </summary>
        [NotNull]
        public Uri BaseUri { get; }

        /// <summary>
        /// Only the constructor sets this value. Each request without its own timeout gets it as a
        /// fallback.
        /// </summary>
        private TimeSpan DefaultTimeout { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="innerClient"></param>
        /// <param name="baseUri"></param>
        /// <param name="defaultTimeout"></param>
        /// <param name="logger"></param>
        public CytefenHttpClient(
            [NotNull] HttpClient innerClient,
            [NotNull] Uri baseUri,
            TimeSpan? defaultTimeout = null,
            ILogger logger = null)
        {
            BaseUri = baseUri ?? throw new ArgumentNullException(nameof(baseUri));
            // The base URI must be absolute because relative request URIs are later combined with
            // it to find the host.
            if (!baseUri.IsAbsoluteUri) { throw new ArgumentOutOfRangeException(nameof(baseUri), "BaseUri must be Absolute."); }
            _innerClient = innerClient ?? throw new ArgumentNullException(nameof(innerClient));
            // Falling back to NullLogger means the rest of the class calls _logger without null
            // checks.
            _logger = logger ?? NullLogger.Instance ?? throw new InvalidOperationException("Microsoft's NullLogger.Instance was null");
            DefaultTimeout = defaultTimeout ?? DefaultTimeoutFallback;

            // An infinite client timeout leaves the per-attempt cancellation token as the only
            // timeout. HttpClient throws InvalidOperationException if Timeout is set after it has
            // started sending, hence the catch. In that case the client's own timeout stays active
            // and can cut a request off earlier than the configured one.
            if (_innerClient.Timeout != Timeout.InfiniteTimeSpan)
            {
                try
                {
                    _innerClient.Timeout = Timeout.InfiniteTimeSpan;
                }
                catch
                {
                    _logger.Log(LogLevel.Warning, "CytefenHttpClient could not set timeout to infinity, because passed client was too dirty :-) ");
                }
            }
        }

        /// <summary>
        /// Make a Get request to the resource associated with passed requestUrl and return result as a string, with throttling and retry if throttled
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <returns></returns>
        [ItemCanBeNull]
        [NotNull]
        public Task<string> GetStringAsync([NotNull] string requestUrl)
        {
            // String overloads convert the text with the CreateUri extension and delegate to the
            // Uri overload, which does the null check.
            return GetStringAsync(requestUrl.CreateUri());
        }

        /// <summary>
        /// Make a Get request to the resource associated with passed requestUri and return result as a string, with throttling and retry if throttled
        /// </summary>
        /// <param name="requestUri"></param>
        /// <returns></returns>
        [ItemCanBeNull]
        [NotNull]
        public async Task<string> GetStringAsync([NotNull] Uri requestUri)
        {
            if (requestUri == null) { throw new ArgumentNullException(nameof(requestUri)); }

            _logger.LogDebug("GetStringAsync: {requestUri}", requestUri);

            // The response is disposed on return, so the body is fully read into the result before
            // leaving; the stream overload leaves its response undisposed so the stream stays readable.
            using var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            using var response = await SendAsyncWithThrottlingAndRetryCoreAsync(request).ConfigureAwait(false);
            var result = await GetStringFromResponseMessageAsync(response).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Make a Get request to the resource associated with passed requestUrl and return result as a byte[], with throttling and retry if throttled
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <returns></returns>
        [NotNull]
        [ItemNotNull]
        public Task<byte[]> GetByteArrayAsync([NotNull] string requestUrl)
        {
            return GetByteArrayAsync(requestUrl.CreateUri());
        }

        /// <summary>
        /// Make a Get request to the resource associated with passed requestUri and return result as a byte[], with throttling and retry if throttled
        /// </summary>
        /// <param name="requestUri"></param>
        /// <returns></returns>
        [NotNull]
        [ItemNotNull]
        public async Task<byte[]> GetByteArrayAsync([NotNull] Uri requestUri)
        {
            if (requestUri == null) { throw new ArgumentNullException(nameof(requestUri)); }

            _logger.LogDebug("GetByteArrayAsync: {requestUri}", requestUri);

            using var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            // As in GetStringAsync, the request and response are both disposed after
            // ReadAsByteArrayAsync has buffered the whole body.
            using var response = await SendAsyncWithThrottlingAndRetryCoreAsync(request).ConfigureAwait(false);
            var result = await GetByteArrayFromResponseMessageAsync(response).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Make a Get request to the resource associated with passed requestUrl and return result as a Stream, with throttling and retry if throttled
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <returns></returns>
        [NotNull]
        [ItemNotNull]
        public Task<Stream> GetStreamAsync([NotNull] string requestUrl)
        {
            return GetStreamAsync(requestUrl.CreateUri());
        }

        /// <summary>
        /// Make a Get request to the resource associated with passed requestUri and return result as a Stream, with throttling and retry if throttled
        /// </summary>
        /// <param name="requestUri"></param>
        /// <returns></returns>
        [NotNull]
        [ItemNotNull]
        public async Task<Stream> GetStreamAsync([NotNull] Uri requestUri)
        {
            if (requestUri == null) { throw new ArgumentNullException(nameof(requestUri)); }

            _logger.LogDebug("GetStreamAsync: {requestUri}", requestUri);

            using var request = new HttpRequestMessage(HttpMethod.Get, requestUri);
            // The throttler sends a clone, so disposing this original request on return does not
            // affect the response or its stream.
            var response = await SendAsyncWithThrottlingAndRetryCoreAsync(request).ConfigureAwait(false);
            var result = await GetStreamFromResponseMessageAsync(response).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Send content to the resource at requestUri, using POST, with throttling and retry if throttled
        /// </summary>
        /// <param name="requestUri"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        [NotNull]
        [ItemNotNull]
        public Task<HttpResponseMessage> PostAsync([NotNull] string requestUri, HttpContent content)
        {
            return PostAsync(requestUri.CreateUri(), content);
        }

        /// <summary>
        /// Send content to the resource at requestUri, using POST, with throttling and retry if throttled
        /// </summary>
        /// <param name="requestUri"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        [NotNull]
        [ItemNotNull]
        public async Task<HttpResponseMessage> PostAsync([NotNull] Uri requestUri, HttpContent content)
        {
            if (requestUri == null) { throw new ArgumentNullException(nameof(requestUri)); }

            _logger.LogDebug("PostAsync: {requestUri}: {content}", requestUri, content);

            // The request is disposed after sending, and HttpRequestMessage disposes its Content
            // along with it, so the passed content cannot be reused. The returned response is not
            // disposed; the caller owns it.
            using var request = new HttpRequestMessage(HttpMethod.Post, requestUri) { Content = content };
            var result = await SendAsync(request).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Builds a new throttler on each call. It is only called from the cache factory in the
        /// core send method, which keeps one throttler per host while the cache entry lives.
        /// </summary>
        private ThrottleWithCriticalRetryAsync<HttpRequestContext, HttpResponseMessage> GetThrottlerTask()
        {
            return new (
                maximumParallelism: MaxNumberOfSimultaneousRequests,
                throttlerMainFunction: ThrottlerMainFunction,
                throttlerShouldRetryFunction: ThrottlerShouldRetryFunction,
                shouldRetryOnExceptionFunction: ShouldRetryOnExceptionFunction);
        }

        /// <summary>
        /// Send a resource with throttling and retry if throttled
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [ItemNotNull]
        [NotNull]
        public Task<HttpResponseMessage> SendAsync([NotNull] HttpRequestMessage request)
        {
            // The caller keeps ownership of both the request and the returned response.
            _logger.LogDebug("SendAsync: {request}", request);

            return SendAsyncWithThrottlingAndRetryCoreAsync(request);
        }

        [ItemNotNull]
        [NotNull]
        private async Task<HttpResponseMessage> SendAsyncWithThrottlingAndRetryCoreAsync(
            [NotNull] HttpRequestMessage request)
        {
            if (request == null) { throw new ArgumentNullException(nameof(request)); }

            var mightBeRelativeRequestUri = request.RequestUri;
            if (mightBeRelativeRequestUri == null) { throw new ArgumentNullException("requestUri"); }
            if (!mightBeRelativeRequestUri.IsAbsoluteUri) { mightBeRelativeRequestUri = new Uri(BaseUri, mightBeRelativeRequestUri); }
            var host = mightBeRelativeRequestUri.Host;

            var innerClient = _innerClient;
            var defaultTimeout = DefaultTimeout;
            var logger = _logger;
            // The key is the host alone, so instances with different base paths on the same host
            // share one concurrency limit.
            var throttler = ThrottlerLookup.GetOrCreate(
                host,
                ce =>
                {
                    ce.AbsoluteExpirationRelativeToNow = DefaultTimeToLive;
                    return GetThrottlerTask();
                });
            if (throttler == null) { throw new InvalidOperationException($"AddOrGet returned null for {nameof(ThrottlerLookup)} in {nameof(CytefenHttpClient)}"); }
            HttpResponseMessage? response;
            try
            {
                // A timeout attached to the request through GetTimeout overrides the instance
                // default.
                var timeout = request.GetTimeout() ?? defaultTimeout;
                var httpRequestContext = new HttpRequestContext(
                    httpClient: innerClient,
                    request: request,
                    timeout: timeout,
                    logger: logger);
                response = await throttler.ExecuteAsync(httpRequestContext).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                throw new HttpRequestTimeoutException(request, null, null);
            }
            if (response == null)
            {
                throw new HttpRequestDidNotProduceHttpResponseException(
                    $"{nameof(HttpRequestMessage)} for {request.RequestUri} did not produce a {nameof(HttpResponseMessage)}", null);
            }

            if (!response.IsSuccessStatusCode)
            {
                // The exception is built before Content is disposed, so anything it reads from the
                // response is still available.
                var exceptionWithCode = await response.CreateHttpRequestExceptionWithCodeAsync().ConfigureAwait(false);
                _logger.LogError(exceptionWithCode, "SendAsyncWithThrottlingAndRetryCoreAsync: {request}", request);
                response.Content?.Dispose();

                throw exceptionWithCode;
            }

            return response;
        }

        /// <summary>
        /// Asks for a retry only when the static flag is on and the exception is a
        /// TaskCanceledException. The delay comes from DetermineDelayInMilliseconds with no
        /// response, so it is always the random base times tryNumber.
        /// </summary>
        private static Task<RetryInformation> ShouldRetryOnExceptionFunction(
            [NotNull] HttpRequestContext requestContext,
            Exception exception,
            int tryNumber)
        {
            if (RetryOnExceptionsCodeSmellVersion)
            {
                if (exception is TaskCanceledException)
                {
                    var request = requestContext.Request;
                    var logger = requestContext.Logger;
                    if (tryNumber > MaxNumberOfRetriesWhenThrottled)
                    {
                        throw new MaximumRetryAttemptedException($"Exceeded retry limit for: {request?.RequestUri}", exception);
                    }

                    var delayInMs = DetermineDelayInMilliseconds(null, tryNumber);
                    logger.LogWarning(
                        message: "Request Throttled, due to Exception, waiting to retry: {request}, {delayInMs}, {exception}",
                        request,
                        delayInMs,
                        exception);
                    return Task.FromResult(new RetryInformation(true, TimeSpan.FromMilliseconds(delayInMs)));
                }
            }
            return Task.FromResult(new RetryInformation(false, default));
        }

        [NotNull]
        [ItemNotNull]
        private static Task<RetryInformation> ThrottlerShouldRetryFunction(
            [NotNull] HttpRequestContext requestContext,
            HttpResponseMessage response,
            int tryNumber)
        {
            var request = requestContext.Request;
            var logger = requestContext.Logger;

            // A null response here means ThrottlerMainFunction broke its contract, so it is
            // treated as a programming error rather than a retryable failure.
            if (response == null)
            {
                throw new InvalidOperationException($"{nameof(CytefenHttpClient)}'s {nameof(ThrottlerMainFunction)} did not return a {nameof(HttpResponseMessage)} for {nameof(ThrottlerShouldRetryFunction)} to process");
            }

            var responseHttpStatus = (int) response.StatusCode;

            // Statuses outside the throttled set return no-retry with Content left open, so the
            // core send method can still read it or dispose it.
            if (!StatusCodesIndicatingThrottled.Contains(responseHttpStatus))
            {
                return Task.FromResult(new RetryInformation(false, default));
            }

            // The finally block disposes the throttled response's Content whether a retry is
            // scheduled or the limit exception is thrown, because that response is never handed to
            // the caller.
            try
            {
                if (tryNumber > MaxNumberOfRetriesWhenThrottled)
                {
                    // The inner HttpRequestExceptionWithCode carries the last throttled status
                    // code and reason phrase.
                    throw new MaximumRetryAttemptedException(
                        $"Exceeded retry limit for: {response.RequestMessage?.RequestUri}",
                        new HttpRequestExceptionWithCode(responseHttpStatus, $"WebException occured: {responseHttpStatus}: {response.ReasonPhrase}",
                            innerException: null,
                            originalRequestUri: null));
                }

                var delayInMs = DetermineDelayInMilliseconds(response, tryNumber);
                logger.LogWarning(
                    message: "Request Throttled, due to Response, waiting to retry: {request}, {delayInMs}, {response}",
                    request, delayInMs, response);
                return Task.FromResult(new RetryInformation(true, TimeSpan.FromMilliseconds(delayInMs)));
            }
            finally
            {
                response.Content?.Dispose();
            }
        }

        /// <summary>
        /// Runs once per attempt. Each attempt sends a fresh clone because HttpClient refuses to
        /// send the same HttpRequestMessage twice. ResponseHeadersRead lets the call complete once
        /// headers arrive, leaving the body to be read later by the Get methods or the caller.
        /// </summary>
        [NotNull]
        private static async Task<HttpResponseMessage> ThrottlerMainFunction([NotNull] HttpRequestContext requestContext)
        {
            var client = requestContext.HttpClient;
            var request = requestContext.Request;
            var timeout = requestContext.Timeout;

            // Null when the timeout is infinite; the send then uses the overload without a
            // cancellation token.
            var cancellationTokenSource = CreateCancellationTokenSource(request, timeout);

            using var requestClone = await request.CloneAsync().ConfigureAwait(false);

            return cancellationTokenSource == null
                ? await client.SendAsync(requestClone, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false)
                : await client.SendAsync(requestClone, HttpCompletionOption.ResponseHeadersRead, cancellationTokenSource.Token).ConfigureAwait(false);
        }

        [CanBeNull]
        private static CancellationTokenSource CreateCancellationTokenSource(
            HttpRequestMessage request,
            TimeSpan timeout)
        {
            // Any value other than Timeout.InfiniteTimeSpan, including zero, yields a
            // TimeoutCancellationTokenSource.
            if (timeout == Timeout.InfiniteTimeSpan)
            {
                return null;
            }

            return new TimeoutCancellationTokenSource(timeout);
        }

        /// <summary>
        /// Dispose is empty, so this is the only place the inner HttpClient is released.
        /// CytefenHttpClientProvider hands one HttpClient per host to several instances.
        /// </summary>
        internal void ActuallyDispose()
        {
            _innerClient.Dispose();
        }

        /// <summary>
        /// Empty method
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Only the delta form of Retry-After is used; a Retry-After given as a date falls through
        /// to the random delay. For example, with no header, a random base of 40000 on try 2 gives
        /// 80000 ms.
        /// </summary>
        private static int DetermineDelayInMilliseconds(HttpResponseMessage? response, int tryNumber)
        {
            var timeToWait = response?.Headers?.RetryAfter?.Delta;
            if (timeToWait != null)
            {
                return (int)timeToWait.Value.TotalMilliseconds + ExtraWaitAddedToRetryAfterHeader;
            }

            return ThreadSafeRandom.Next(MinimumDelayInMillisecondsWhenThrottled, MaximumDelayInMillisecondsWhenThrottled) * tryNumber;
        }

        [Pure]
        [NotNull]
        [ItemCanBeNull]
        private static Task<string> GetStringFromResponseMessageAsync([NotNull] HttpResponseMessage responseMessage)
        {
            // A null Content yields the cached empty-string task instead of a null task.
            return responseMessage.Content?.ReadAsStringAsync() ?? EmptyStringTask;
        }

        [Pure]
        [NotNull]
        [ItemNotNull]
        private static Task<byte[]> GetByteArrayFromResponseMessageAsync([NotNull] HttpResponseMessage responseMessage)
        {
            // A null Content yields the cached empty-array task, so the result is never null.
            return responseMessage.Content?.ReadAsByteArrayAsync() ?? EmptyByteArrayTask;
        }

        [Pure]
        [NotNull]
        [ItemNotNull]
        private static Task<Stream> GetStreamFromResponseMessageAsync([NotNull] HttpResponseMessage responseMessage)
        {
            // A null Content yields Stream.Null, which reads as empty.
            return responseMessage.Content?.ReadAsStreamAsync() ?? NullStreamTask;
        }
    }
}
