/*
 * Supplies HttpClients per API type or per SharePoint host, a Graph client, and the current
 * SharePoint client asynchronously.
 */
using Cytefen.Connect.Common.Constants;
using Microsoft.Graph;
using System.Net.Http;
using System.Threading.Tasks;

namespace Cytefen.Connect.Lormenex
{
    public interface ICytefenConnectHttpClientsProvider
    {
        HttpClient GetAuthenticatedHttpClient(CytefenCommonConstants.ApiName httpClientType);

        GraphServiceClient GetGraphServiceClient();

        Task<HttpClient> GetCurrentSharePointHttpClientAsync();
        HttpClient GetSharePointHttpClient(string absoluteSharePointBaseUrl);
    }
}
