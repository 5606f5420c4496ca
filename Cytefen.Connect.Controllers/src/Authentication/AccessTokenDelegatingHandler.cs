/*
 * Adds a bearer token to every outgoing HTTP request. SendAsync asks the injected provider for a
 * token, sets it as the Authorization header, and passes the request to the inner handler, which
 * is a new HttpClientHandler when none is given.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Cytefen.Connect.Controllers.Authentication
{
    public class AccessTokenDelegatingHandler : DelegatingHandler
    {
        private readonly IAccessTokenProvider _provider;

        public AccessTokenDelegatingHandler(IAccessTokenProvider provider, HttpMessageHandler innerHandler = null) : base(innerHandler ?? new HttpClientHandler())
        {
            _provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // A token is requested on every send, and any Authorization header already on the
            // request is replaced.
            var accessToken = await _provider.GetAccessTokenAsync().ConfigureAwait(false);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var result = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            return result;
        }
    }
}
