/*
 * Hands out one cached CytefenHttpClientProvider per SharePoint Online host for each
 * ICytefenConnectHttpClientsProvider. GetSharePointCytefenHttpClientProvider checks that the URL
 * is absolute and on a sharepoint.com host, then lowercases the host.
 * GetOrCreateCytefenHttpClientProvider looks that host up in a static two-level cache. On a miss
 * it asks the connect provider for a SharePoint HttpClient for that host and wraps it in
 * BasicHttpClientProvider. The cache lives for the whole process, and nothing in this class
 * removes entries.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Threading.Tasks;
using Cytefen.Authentication.HttpClientProvider;
using Cytefen.HttpClients;
using Cytefen.UrlUtilities;
using Microsoft.Toolkit.Diagnostics;

namespace Cytefen.Connect.Lormenex
{
    public static class CytefenConnectHttpClientsProviderExtensions
    {
        /// <summary>
        /// Keyed first by connect provider instance, then by lowercased full host, so each pair of
        /// provider and host gets its own client provider.
        /// </summary>
        private static readonly ConcurrentDictionary<ICytefenConnectHttpClientsProvider, ConcurrentDictionary<string, CytefenHttpClientProvider>> ClientProviderCache = new();

        private sealed class BasicHttpClientProvider : IHttpClientProvider
        {
            private readonly HttpClient _httpClient;
            private readonly string _hostName;

            public BasicHttpClientProvider(HttpClient httpClient)
            {
                _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));

                // BaseAddress must be set, because the null-forgiving access throws
                // NullReferenceException when it is not.
                var httpClientUrl = new CytefenUrl(_httpClient.BaseAddress!.AbsoluteUri);
                _hostName = httpClientUrl.HostName;
            }

            public Task<HttpClient> GetHttpClientAsync(string baseUrl)
            {
                Guard.IsNotNullOrWhiteSpace(baseUrl, nameof(baseUrl));

                var providerUrl = new CytefenUrl(baseUrl).HostName;
                // Only host names are compared, ordinally and ignoring case, so any path on the
                // same host is accepted.
                if (!string.Equals(_hostName, providerUrl, StringComparison.OrdinalIgnoreCase))
                {
                    throw new NotSupportedException("Requested host url: " + providerUrl + " does not match authenticated host: " + _hostName);
                }

                return Task.FromResult(_httpClient);
            }
        }

        public static CytefenHttpClientProvider GetSharePointCytefenHttpClientProvider(this ICytefenConnectHttpClientsProvider connectHttpClientsProvider, string sharePointUrl)
        {
            if (connectHttpClientsProvider == null)
            {
                throw new ArgumentNullException(nameof(connectHttpClientsProvider));
            }

            // A relative URL has no FullHost, so the null check below rejects it. Lowercasing
            // makes cache lookups ignore case.
            var sharePointHostUrl = (new CytefenUrl(sharePointUrl)).FullHost?.ToLowerInvariant();
            if (string.IsNullOrWhiteSpace(sharePointHostUrl))
            {
                throw new ArgumentException("URL must be absolute", nameof(sharePointUrl));
            }

            // This is a substring test on the host, so a host such as tenant.sharepoint.com
            // passes.
            if (sharePointHostUrl.IndexOf(".sharepoint.com", StringComparison.Ordinal) < 0)
            {
                throw new ArgumentException("URL must be a SharePoint Online URL", nameof(sharePointUrl));
            }

            return GetOrCreateCytefenHttpClientProvider(connectHttpClientsProvider, sharePointHostUrl);
        }


        private static CytefenHttpClientProvider GetOrCreateCytefenHttpClientProvider(ICytefenConnectHttpClientsProvider connectHttpClientsProvider, string sharePointHostUrl)
        { 
            return ClientProviderCache
                .GetOrAdd(connectHttpClientsProvider, _ => new ConcurrentDictionary<string, CytefenHttpClientProvider>())
                .GetOrAdd(sharePointHostUrl, url => new CytefenHttpClientProvider(new BasicHttpClientProvider(connectHttpClientsProvider.GetSharePointHttpClient(url)), url));
        }
    }
}
