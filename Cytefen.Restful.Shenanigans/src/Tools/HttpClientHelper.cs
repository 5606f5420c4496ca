/*
 * Obtains an authenticated HttpClient for a URL from the context provider, choosing the elevated
 * or the user client by scope. It can also prepare the client for write requests by fetching a
 * form digest from the context-information endpoint and adding it, together with a POST
 * method-override header, as default headers.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Cytefen.Authentication.AzureContextProvider;
using Cytefen.Model.Enums;

namespace Cytefen.Restful.Shenanigans.Tools
{
    public static class HttpClientHelper
    {
        public static async Task<HttpClient> GetHttpClientAsync(IAzureContextProvider contextProvider, ElevationScope scope, string url)
        {
            HttpClient httpClient;
            if (scope == ElevationScope.Elevated)
            {
                httpClient = await contextProvider.GetElevatedHttpClientAsync(url).ConfigureAwait(false);
            }
            else
            {
                httpClient = await contextProvider.GetUserHttpClientAsync(url).ConfigureAwait(false);
            }
            return httpClient;
        }

        public static async Task<HttpClient> GetHttpClientAsyncWithPostConfigured(IAzureContextProvider contextProvider, ElevationScope scope, string url)
        {
            var httpClient = await GetHttpClientAsync(contextProvider, scope, url).ConfigureAwait(false);
            // The digest request goes out on the same client before the headers are added, so that
            // request itself is sent without them.
            var contextInfo = await ContextInformation.GetContextInformationAsync(httpClient, url).ConfigureAwait(false);
            // Both headers go on DefaultRequestHeaders, so they accompany every later request made
            // with this client, not just one.
            httpClient.DefaultRequestHeaders.Add("X-HTTP-Method", "POST");
            httpClient.DefaultRequestHeaders.Add("X-RequestDigest", contextInfo.Digest);
            return httpClient;
        }
    }
}
