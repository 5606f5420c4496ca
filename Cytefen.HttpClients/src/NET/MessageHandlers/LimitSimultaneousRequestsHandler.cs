/*
 * Caps concurrency with a semaphore sized at construction. Each SendAsync takes a slot before
 * passing the request to the inner handler, and gives it back when the response or an exception
 * returns.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Cytefen.HttpClients.NET.MessageHandlers
{
    /// <summary>
    /// Lets at most the given number of requests through to the inner handler at once; the rest wait.
    /// </summary>
    [PublicAPI]
    public class LimitSimultaneousRequestsHandler : DelegatingHandler
    {
        [NotNull] private readonly SemaphoreSlim _semaphore;

        public LimitSimultaneousRequestsHandler([NotNull] HttpMessageHandler innerHandler, int maximumSimultaneousRequests)
            : base(innerHandler)
        {
            // A count of zero or less is rejected, since it would admit no request.
            if (maximumSimultaneousRequests < 1) { throw new ArgumentOutOfRangeException(nameof(maximumSimultaneousRequests)); }

            _semaphore = new SemaphoreSlim(maximumSimultaneousRequests, maximumSimultaneousRequests);
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // A request cancelled while waiting throws here, before the try, so it releases no
            // slot it never took.
            await _semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                // Releasing in finally keeps a failed request from leaking its slot and starving
                // later ones.
                _semaphore.Release();
            }
        }
    }
}
