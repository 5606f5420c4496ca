using System.Net.Http;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Cytefen.Authentication.HttpClientProvider
{
    /// <summary>
    /// Hands out an authenticated HttpClient, with BaseAddress set, for a base URL or host.
    /// CytefenHttpClientProvider asks it once per host.
    /// </summary>
    [PublicAPI]
    public interface IHttpClientProvider
    {
        [NotNull, ItemNotNull]
        Task<HttpClient> GetHttpClientAsync([NotNull] string baseUrl);
    }
}
