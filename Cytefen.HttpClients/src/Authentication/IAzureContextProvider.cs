using System.Net.Http;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Cytefen.Authentication.AzureContextProvider
{
    /// <summary>
    /// Hands out HttpClients for a URL, either acting as the signed-in user or with elevated rights.
    /// </summary>
    [PublicAPI]
    public interface IAzureContextProvider
    {
        [NotNull, ItemNotNull]
        Task<HttpClient> GetUserHttpClientAsync([NotNull] string url);

        [NotNull, ItemNotNull]
        Task<HttpClient> GetElevatedHttpClientAsync([NotNull] string url);
    }
}
