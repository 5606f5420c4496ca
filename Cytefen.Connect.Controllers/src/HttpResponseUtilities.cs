/*
 * Holds one request URL, a customer id and an API name, and sends GET, POST, PUT or DELETE
 * requests to that URL through an authenticated HttpClient. Each method asks the shared client
 * provider for the client of the stored API name when it is called. It then builds the request
 * message with HttpClientHelperUtilities and sends it with the same helper. GET turns the reply
 * into a string, while the other verbs return the raw HttpResponseMessage for the caller to
 * inspect.
 */
using Cytefen.Connect.Controllers.Authentication;
using Cytefen.Connect.Common.Constants;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Cytefen.Connect.Common;

namespace Cytefen.Connect.Controllers
{
    public class HttpResponseUtilities
    {
        private readonly string _requestUrl = string.Empty;
        private readonly int _customerId;
        private readonly CytefenCommonConstants.ApiName _apiName;
        public HttpResponseUtilities(CytefenCommonConstants.ApiName apiName,string requestUrl, int customerId)
        {
            // A null URL throws at once. An empty string is accepted and passed on unchanged.
            _requestUrl = requestUrl ?? throw new System.ArgumentNullException(nameof(requestUrl));
            _customerId = customerId;
            _apiName = apiName; 
        }

        /// <summary>
        /// Returns the body only when the response is non-null, has a success status and has a
        /// non-empty body. Any other outcome gives string.Empty, so a caller can't tell a failed
        /// request from an empty reply.
        /// </summary>
        public async Task<string> GetResponseAsStringAsync(Dictionary<string, string> headers = null)
        {
            string json = string.Empty;
            // The client is fetched on each call and never kept in a field.
            HttpClient httpClient = CytefenConnectHttpClientsProvider.Instance.GetAuthenticatedHttpClient(_apiName);
            var response = await HttpClientHelperUtilities.SendRequest(HttpClientHelperUtilities.GetHttpRequestMessageObject(_requestUrl, _customerId, headers), httpClient);
            if (response != null && response.IsSuccessStatusCode)
            {
                var responseString = await response?.Content?.ReadAsStringAsync();
                if (!string.IsNullOrEmpty(responseString))
                {
                    json = responseString;
                }
            }
            return json;
        }
        public async Task<string> GetResponseAsStringAsync()
        {
            // The explicit null argument binds to the Dictionary overload, so this method does not
            // call itself. A bare GetResponseAsStringAsync() call resolves to this overload.
            string response = await GetResponseAsStringAsync(null);
            return response;
            
        }
        /// <summary>
        /// Unlike the GET path, this does not check the reply for null or for its status code; the
        /// caller has to.
        /// </summary>
        public async Task<HttpResponseMessage> PostResponseAsync(string bodyContent, Dictionary<string, string> headers = null)
        {
            HttpClient httpClient = CytefenConnectHttpClientsProvider.Instance.GetAuthenticatedHttpClient(_apiName);
            HttpResponseMessage response = await HttpClientHelperUtilities.SendRequest(HttpClientHelperUtilities.PostHttpRequestMessageObject(_requestUrl, _customerId, bodyContent, headers), httpClient);
            return response;
          
        }
        public async Task<HttpResponseMessage> PutResponseAsync(string bodyContent, Dictionary<string, string> headers = null)
        {
            HttpClient httpClient = CytefenConnectHttpClientsProvider.Instance.GetAuthenticatedHttpClient(_apiName);
            HttpResponseMessage response = await HttpClientHelperUtilities.SendRequest(HttpClientHelperUtilities.PutHttpRequestMessageObject(_requestUrl, _customerId, bodyContent, headers), httpClient);
            return response;
        }
        /// <summary>
        /// DELETE carries a body here, which is handed to the helper the same way as for POST and
        /// PUT.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteResponseAsync(string bodyContent, Dictionary<string, string> headers = null)
        {
            HttpClient httpClient = CytefenConnectHttpClientsProvider.Instance.GetAuthenticatedHttpClient(_apiName);
            HttpResponseMessage response = await HttpClientHelperUtilities.SendRequest(HttpClientHelperUtilities.DeleteHttpRequestMessageObject(_requestUrl, _customerId, bodyContent, headers), httpClient);
            return response;
        }
    }
}
