using System;
using System.Net.Http;
using System.Threading.Tasks;
using Cytefen.Authentication.HttpClientProvider;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;

namespace Cytefen.HttpClients
{
    /// <summary>
    /// Provides CytefenHttpClients for an application, correctly combining a baseUrl with the specific baseUrl in the request
    /// </summary>
    [PublicAPI]
    public class CytefenHttpClientProvider : IDisposable
    {
        [NotNull] private readonly IHttpClientProvider _httpClientProvider;

        [NotNull] private readonly ILogger _logger;

        private readonly TimeSpan? _timeout;

        /// <summary>
        /// Two levels: one CytefenHttpClient per base URL without query string, and one HttpClient
        /// per host shared by all of that host's base URLs.
        /// </summary>
        [NotNull] private readonly IMemoryCache _perBaseUrlCytefenHttpClientCache = new MemoryCache(new OptionsWrapper<MemoryCacheOptions>(new MemoryCacheOptions()));
        [NotNull] private readonly IMemoryCache _perHostUrlHttpClientCache = new MemoryCache(new OptionsWrapper<MemoryCacheOptions>(new MemoryCacheOptions()));

        /// <summary>
        /// Both caches expire entries 30 minutes after creation, so a new HttpClient is requested
        /// from the provider at that point; expiry does not dispose the old ones.
        /// </summary>
        private static readonly TimeSpan DefaultTimeToLive = TimeSpan.FromMinutes(30);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="httpClientProvider"></param>
        /// <param name="baseUrl"></param>
        /// <param name="timeout"></param>
        /// <param name="logger"></param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public CytefenHttpClientProvider([NotNull] IHttpClientProvider httpClientProvider, [NotNull] string baseUrl, TimeSpan? timeout, ILogger logger)
        {
            _httpClientProvider = httpClientProvider ?? throw new ArgumentNullException(nameof(httpClientProvider));
            _logger = logger ?? NullLogger.Instance!;
            _timeout = timeout;

            BaseUrl = baseUrl ?? throw new ArgumentNullException(nameof(baseUrl));
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="httpClientProvider"></param>
        /// <param name="baseUrl"></param>
        /// <param name="timeout"></param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public CytefenHttpClientProvider([NotNull] IHttpClientProvider httpClientProvider, [NotNull] string baseUrl, TimeSpan? timeout) :
            this(httpClientProvider, baseUrl, timeout, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="httpClientProvider"></param>
        /// <param name="baseUrl"></param>
        /// <param name="logger"></param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public CytefenHttpClientProvider([NotNull] IHttpClientProvider httpClientProvider, [NotNull] string baseUrl, ILogger logger) :
            this(httpClientProvider, baseUrl, null, logger)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="httpClientProvider"></param>
        /// <param name="baseUrl"></param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public CytefenHttpClientProvider([NotNull] IHttpClientProvider httpClientProvider, [NotNull] string baseUrl) :
            this(httpClientProvider, baseUrl, null, null)
        {
        }

        [NotNull]
        public string BaseUrl { get; }

        /// <summary>
        /// Gets an CytefenHttpClient, correctly combining the baseUrl in the application configuration and the specific baseUrl in the request
        /// </summary>
        /// <param name="baseUrl"></param>
        /// <returns></returns>
        [Pure]
        [NotNull]
        [ItemNotNull]
        public Task<CytefenHttpClient> GetCytefenHttpClientAsync([NotNull] string baseUrl)
        {
            if (baseUrl == null) { throw new ArgumentNullException(nameof(baseUrl)); }

            // The query string is dropped only for the cache key, so URLs that differ only by
            // query share one client built from whichever arrived first.
            var cytefenUrl = new CytefenUrl(baseUrl);
            var urlWithoutQueryString = cytefenUrl.GetUrlWithoutQueryString().ToString();

            return _perBaseUrlCytefenHttpClientCache.GetOrCreateAsync(
                key: urlWithoutQueryString,
                factory: ce =>
                {
                    ce.AbsoluteExpirationRelativeToNow = DefaultTimeToLive;
                    return GetCytefenHttpClientUncachedAsync(baseUrl);
                });
        }

        /// <summary>
        /// Gets an CytefenHttpClient, correctly combining the baseUrl in the application configuration and the specific baseUrl in the request
        /// </summary>
        /// <param name="baseUrl"></param>
        /// <returns></returns>
        [Pure]
        [NotNull]
        [ItemNotNull]
        private async Task<CytefenHttpClient> GetCytefenHttpClientUncachedAsync([NotNull] string baseUrl)
        {
            var cytefenUrl = new CytefenUrl(baseUrl).GetUrlWithoutQueryString();
            var host = cytefenUrl.FullHost;
            // A base URL with no host takes the host from the application BaseUrl; if that has
            // none too, "/" becomes the cache key and the value passed to the provider.
            if (string.IsNullOrWhiteSpace(host))
            {
                var cytefenApplicationUrl = new CytefenUrl(BaseUrl);
                host = cytefenApplicationUrl.FullHost;
                if (string.IsNullOrWhiteSpace(host))
                {
                    host = "/";
                }
            }

            var httpClient = await _perHostUrlHttpClientCache.GetOrCreateAsync(
                key: host,
                factory: ce =>
                {
                    ce.AbsoluteExpirationRelativeToNow = DefaultTimeToLive;
                    return GetHttpClientForHostUncachedAsync(host);
                }).ConfigureAwait(false);

            // The final base joins the provider client's BaseAddress with the host-relative part
            // of the requested URL, so the provider decides scheme and host; this needs
            // BaseAddress to be set.
            var finalBaseUrl = UrlTools.CombineUrls(httpClient.BaseAddress.ToString(), (string) cytefenUrl.GetHostRelativeUrl());

            // The timeout and logger given to this provider apply to every client it creates.
            return new CytefenHttpClient(httpClient, new Uri(finalBaseUrl), _timeout, _logger);
        }

        private Task<HttpClient> GetHttpClientForHostUncachedAsync([NotNull] string hostUrl)
        {
            return _httpClientProvider.GetHttpClientAsync(hostUrl);
        }

        public void Dispose()
        {
        }
    }
}
