// Stand-in for Microsoft.Graph 4.x, written from this project's callers: only the v4 request
// builders they use. Each request is a real GET against the Graph v1.0 endpoint, signed by the
// IAuthenticationProvider given to the client.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
    /// <summary>Signs a request before it is sent (bearer token).</summary>
    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    public class GraphServiceClient
    {
        private static readonly HttpClient SharedHttpClient = new HttpClient();

        public GraphServiceClient(IAuthenticationProvider authenticationProvider)
            : this("https://graph.microsoft.com/v1.0", authenticationProvider)
        {
        }

        public GraphServiceClient(string baseUrl, IAuthenticationProvider authenticationProvider)
        {
            BaseUrl = (baseUrl ?? throw new ArgumentNullException(nameof(baseUrl))).TrimEnd('/');
            AuthenticationProvider = authenticationProvider ?? throw new ArgumentNullException(nameof(authenticationProvider));
        }

        public string BaseUrl { get; }

        public IAuthenticationProvider AuthenticationProvider { get; }

        public UserRequestBuilder Me => new UserRequestBuilder(BaseUrl + "/me", this);

        public TeamsCollectionRequestBuilder Teams => new TeamsCollectionRequestBuilder(BaseUrl + "/teams", this);

        public GroupsCollectionRequestBuilder Groups => new GroupsCollectionRequestBuilder(BaseUrl + "/groups", this);

        internal async Task<string> GetStringAsync(string requestUrl, CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Get, requestUrl))
            {
                await AuthenticationProvider.AuthenticateRequestAsync(request).ConfigureAwait(false);
                // Requests go straight through one shared HttpClient, without the retry and
                // redirect handlers of the real SDK's default pipeline, so a throttled 429 or a
                // 503 reply fails at once as a ServiceException.
                using (var response = await SharedHttpClient.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    var content = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new ServiceException(ErrorResponse.Parse(content, response.StatusCode), response.StatusCode, content);
                    }

                    return content;
                }
            }
        }
    }
}
