/*
 * Adapts the shared access-token provider to the Microsoft Graph SDK's IAuthenticationProvider, so
 * each Graph request the SDK sends gets a bearer Authorization header.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.Identity.Client;

namespace Cytefen.Connect.Controllers.Authentication
{
    public class CytefenConnectGraphAuthenticationProvider : IAuthenticationProvider
    {
        private readonly IAccessTokenProvider _accessTokenProvider;

        public CytefenConnectGraphAuthenticationProvider(IAccessTokenProvider accessTokenProvider)
        {
            _accessTokenProvider = accessTokenProvider ?? throw new ArgumentNullException(nameof(accessTokenProvider));
        }

        public async Task AuthenticateRequestAsync(HttpRequestMessage request)
        {
            // A token is requested for each request, so token reuse or refresh is left to the
            // provider.
            var accessToken = await _accessTokenProvider.GetAccessTokenAsync().ConfigureAwait(false);

            // add header
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }
    }
}
