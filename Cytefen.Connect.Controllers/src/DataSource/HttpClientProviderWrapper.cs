/*
 * Adapts a delegate to IHttpClientProvider: GetHttpClientAsync passes the base URL unchanged to
 * the delegate given at construction, which must not be null.
 */
using Cytefen.Authentication.HttpClientProvider;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Cytefen.Connect.Controllers.DataSource
{
    public class HttpClientProviderWrapper : IHttpClientProvider
    {
        private readonly Func<string, Task<HttpClient>> _httpClientGetterMethod;

        public HttpClientProviderWrapper(Func<string, Task<HttpClient>> httpClientGetterMethod)
        {
            _httpClientGetterMethod = httpClientGetterMethod ?? throw new ArgumentNullException(nameof(httpClientGetterMethod));
        }

        public Task<HttpClient> GetHttpClientAsync(string baseUrl)
        {
            // The delegate alone decides which client blank or relative base URLs get.
            return _httpClientGetterMethod.Invoke(baseUrl);
        }
    }
}
