/*
 * Combines two waits in the handler pipeline. Before each attempt, it sleeps until a shared
 * deadline set from the RateLimit headers of earlier responses. After a 429 or 503, it sleeps for
 * Retry-After, or 10 seconds, and sends the same request again. The deadline in _waitUntilUtc is
 * shared by every request through one instance, is guarded by _lock, and only moves later. Once
 * the retries are used up, the last throttled response is returned as it is.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Cytefen.HttpClients.NET.MessageHandlers
{
    /// <summary>
    /// Retries a throttled request (429 or 503) after the server's Retry-After, and holds back
    /// every request through this handler while the server's RateLimit headers
    /// (RateLimit-Limit, RateLimit-Remaining, RateLimit-Reset) report little capacity left.
    /// </summary>
    [PublicAPI]
    public class WaitAndRetryOnThrottledHandler : DelegatingHandler
    {
        /// <summary>
        /// Attempts count from 0 and return at 5, so a request is sent up to six times.
        /// </summary>
        private const int MaximumRetries = 5;
        private static readonly TimeSpan DefaultRetryDelay = TimeSpan.FromSeconds(10);
        private static readonly HashSet<int> StatusCodesIndicatingThrottled = new HashSet<int> { 429, 503 };

        [NotNull] private readonly WaitAndRetryOnThrottledHandlerOptions _options;
        [NotNull] private readonly ILogger _logger;
        [NotNull] private readonly object _lock = new object();
        /// <summary>
        /// MinValue lies in the past, so no request waits until a response sets a deadline.
        /// </summary>
        private DateTime _waitUntilUtc = DateTime.MinValue;

        public WaitAndRetryOnThrottledHandler([NotNull] WaitAndRetryOnThrottledHandlerOptions options, ILogger logger)
        {
            _options = options ?? throw new ArgumentNullException(nameof(options));
            _logger = logger ?? NullLogger.Instance;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            for (var attempt = 0; ; attempt++)
            {
                await WaitWhileRateLimitedAsync(cancellationToken).ConfigureAwait(false);

                var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                // Headers are noted from every response, whether successful or throttled, before
                // the status is checked.
                NoteRateLimit(response);

                if (!StatusCodesIndicatingThrottled.Contains((int) response.StatusCode) || attempt >= MaximumRetries)
                {
                    return response;
                }

                var delay = GetRetryAfter(response) ?? DefaultRetryDelay;
                _logger.LogWarning("Throttled ({statusCode}) on {requestUri}, retrying in {delay}", (int) response.StatusCode, request.RequestUri, delay);
                // Only the final response reaches the caller, so each throttled one is disposed
                // before the wait.
                response.Dispose();
                await Task.Delay(delay, cancellationToken).ConfigureAwait(false);
            }
        }

        private async Task WaitWhileRateLimitedAsync(CancellationToken cancellationToken)
        {
            TimeSpan remaining;
            lock (_lock)
            {
                // Only the read is locked; the delay runs outside the lock, since await is not
                // allowed inside it.
                remaining = _waitUntilUtc - DateTime.UtcNow;
            }
            if (remaining > TimeSpan.Zero)
            {
                await Task.Delay(remaining, cancellationToken).ConfigureAwait(false);
            }
        }

        private void NoteRateLimit(HttpResponseMessage response)
        {
            var limit = GetNumberHeader(response, "RateLimit-Limit");
            var left = GetNumberHeader(response, "RateLimit-Remaining");
            var reset = GetNumberHeader(response, "RateLimit-Reset");
            // A missing, unparsable or non-positive limit, or a missing remaining or reset, leaves
            // the deadline unchanged.
            if (limit is null or <= 0 || left == null || reset == null)
            {
                return;
            }

            // The percentage uses integer math. Example: with a limit of 100, 8 remaining and an
            // option of 10, 8*100/100 = 8 <= 10, so with a reset of 30 all requests wait until 30
            // seconds from now.
            if (left.Value * 100 / limit.Value <= _options.RateLimitWhenPercentageCapacityLeft)
            {
                var until = DateTime.UtcNow.AddSeconds(reset.Value);
                _logger.LogWarning("Rate limit nearly used ({left} of {limit} left), waiting {reset} s", left, limit, reset);
                lock (_lock)
                {
                    // A response reporting an earlier reset never shortens a later deadline.
                    if (until > _waitUntilUtc)
                    {
                        _waitUntilUtc = until;
                    }
                }
            }
        }

        private static long? GetNumberHeader(HttpResponseMessage response, string name)
        {
            if (!response.Headers.TryGetValues(name, out var values))
            {
                return null;
            }
            // Only the first header value counts, and a non-integer such as "1.5" gives null.
            return long.TryParse(values.FirstOrDefault(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) ? number : null;
        }

        private static TimeSpan? GetRetryAfter(HttpResponseMessage response)
        {
            var retryAfter = response.Headers.RetryAfter;
            // Retry-After is either seconds (Delta) or an HTTP date. A date already past gives
            // zero, which means an immediate retry. No header gives null, and the caller then uses
            // DefaultRetryDelay.
            if (retryAfter?.Delta != null)
            {
                return retryAfter.Delta.Value;
            }
            if (retryAfter?.Date != null)
            {
                var delay = retryAfter.Date.Value - DateTimeOffset.UtcNow;
                return delay > TimeSpan.Zero ? delay : TimeSpan.Zero;
            }
            return null;
        }
    }
}
