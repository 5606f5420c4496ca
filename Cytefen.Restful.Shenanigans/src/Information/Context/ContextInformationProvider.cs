/*
 * Supplies SharePoint context information (form digest, site and web URLs, versions) for absolute
 * URLs, with caching. GetContextInformationAsync first narrows the URL through a shared
 * IContextUrlReducer, then looks it up in a per-instance cache keyed by the normalized URL, and
 * calls GetContextInformationUncachedAsync only on a miss. The uncached path cleans the URL, posts
 * to _api/contextInfo and registers each result with the reducer. When the request URL would be
 * too long, it walks subwebs from the site collection down to the deepest matching web and asks
 * for that web's context instead. Provider instances themselves are shared per
 * CytefenHttpClientProvider through a static cache.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using CommunityToolkit.Diagnostics;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Migrator.SharePoint.Common.Tools;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.Web;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using Cytefen.SharePoint.Abstractions.Services.ContextInformation;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Information.Context;

/// <inheritdoc />
[PublicAPI]
public class ContextInformationProvider : IContextInformationProvider
{
    /// <summary>
    /// Provider instances in the static cache are rebuilt a day after creation, which also discards
    /// their per-instance context cache.
    /// </summary>
    private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromDays(1.0);

    /// <summary>
    /// Keyed by the CytefenHttpClientProvider instance, so callers passing the same client provider
    /// share one ContextInformationProvider and its cached context info.
    /// </summary>
    [NotNull]
    private static readonly IAppCache PerAzureContextProviderContextInformationCache = CachingHelpers.CreateIsolatedMemoryAppCache();

    /// <summary>
    /// Entries are keyed by the normalized, reduced URL and expire one minute before the digest's
    /// Expires time.
    /// </summary>
    [NotNull]
    private readonly IAppCache _contextInformationCache = CachingHelpers.CreateIsolatedMemoryAppCache();

    [NotNull]
    private readonly CytefenHttpClientProvider _clientProvider;

    [NotNull]
    private readonly IContextUrlReducer _contextUrlReducer;

    /// <summary>
    /// Returns the shared instance for clientProvider, creating it on first use or after the
    /// one-day expiry.
    /// </summary>
    [NotNull]
    public static ContextInformationProvider GetOrCreateContextInformationProvidersForAzureContextProvider(CytefenHttpClientProvider clientProvider)
    {
        if (clientProvider == null)
        {
            throw new ArgumentNullException("clientProvider");
        }

        return PerAzureContextProviderContextInformationCache.GetOrAdd(clientProvider, delegate(ICacheEntry cw)
        {
            cw.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
            return new ContextInformationProvider(clientProvider);
        });
    }

    public ContextInformationProvider([NotNull] CytefenHttpClientProvider clientProvider)
    {
        Guard.IsNotNull(clientProvider, "clientProvider");
        _clientProvider = clientProvider;
        // The reducer comes from ContextUrlReducer's lookup for the same client provider; the
        // uncached path registers every fetched result with it.
        _contextUrlReducer = ContextUrlReducer.GetOrCreateContextUrlReducerForCytefenHttpClientProvider(clientProvider);
    }

    /// <summary>
    /// Gets the context info information for the specified absolute url. The cached object expires one minute before the context info expires.
    /// </summary>
    /// <param name="url">An absolute url. It is important to specify the most granular url possible because the expiration will differ depending on what level the context info is specified at (context info at web level will always be "more accurate" then the contextinfo at site level since it will contain web relative url info).</param>
    /// <param name="logger"></param>
    [NotNull]
    public Task<ContextInformation> GetContextInformationAsync(string url, ILogger logger)
    {
        logger = logger ?? LoggingTools.NullLoggerInstance;
        url = _contextUrlReducer.ReduceWebContextUrl(url);
        // The key is built from the reduced URL, not the caller's, so URLs the reducer maps to the
        // same value share one cache entry.
        var key = UrlNormalization.NormalizeAbsoluteUrlForKeyUsage(url);
        return _contextInformationCache.GetOrAddAsync(key, async delegate(ICacheEntry ce)
        {
            logger.Log("No ContextInfo for " + url + " in cache, creating");
            var contextInformationUncachedAsync = await GetContextInformationUncachedAsync(url).ConfigureAwait(continueOnCapturedContext: false);
            // Expires is already fetch time plus timeout minus 300 seconds, so with a 1800-second
            // timeout the entry is evicted 24 minutes after fetching.
            ce.AbsoluteExpiration = contextInformationUncachedAsync.Expires - TimeSpan.FromMinutes(1.0);
            return contextInformationUncachedAsync;
        });
    }

    /// <inheritdoc />
    [NotNull]
    [ItemNotNull]
    public async Task<ContextInformation> GetContextInformationUncachedAsync(string url, ILogger logger = null)
    {
        if (url == null)
        {
            throw new ArgumentNullException("url");
        }

        logger = logger ?? LoggingTools.NullLoggerInstance;
        // Drops the query string and any trailing slash, and removes the file segment when the URL
        // ends in .aspx, so a page URL is resolved to its containing location.
        url = new CytefenUrl(url).GetUrlWithoutQueryString().ToString();
        url = UrlTools.TrimTrailingSlash(url);
        if (url.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase))
        {
            url = UrlTools.TrimFileFromUrl(url);
        }

        logger.Log("Getting CytefenHttpClient for base url: " + url);
        // Characters are encoded for a REST resource path before the endpoint is appended. The
        // length check below measures the request URL after it has been fully URL-encoded.
        url = RestfulUrlTools.EncodeCharactersForResourcePath(url);
        string requestUrl = UrlTools.CombineUrls(url, "_api/contextInfo");
        // Above 400 encoded characters, no request is sent for this URL. The context of the
        // deepest enclosing web found by walking subwebs is returned instead, so its WebFullUrl
        // can be shorter than the caller's URL.
        if (System.Web.HttpUtility.UrlEncode(requestUrl).Length > 400)
        {
            var uncachedWhenUrlIsTooLongAsync = await GetContextInformationWhenUrlIsTooLongUncachedAsync(url, logger).ConfigureAwait(continueOnCapturedContext: false);
            // Both the direct path and this path register their result with the reducer that
            // GetContextInformationAsync consults before keying the cache.
            _contextUrlReducer.RegisterContextInfo(uncachedWhenUrlIsTooLongAsync);
            return uncachedWhenUrlIsTooLongAsync;
        }

        // The client is chosen by the cleaned base URL and disposed after the single request.
        using (CytefenHttpClient client = await _clientProvider.GetCytefenHttpClientAsync(url).ConfigureAwait(continueOnCapturedContext: false))
        {
            logger.Log("Doing ContextInfo request with url: " + requestUrl);
            // A POST with no body is sent; EnsureSuccessStatusCode throws HttpRequestException on
            // a non-success status, and the response XML is parsed by RestXmlFactory.
            ContextInformation contextInformation = ContextInformation.RestXmlFactory.CreateContextInformation(await ((await client.PostAsync(requestUrl, null).ConfigureAwait(continueOnCapturedContext: false)).EnsureSuccessStatusCode() ?? throw new InvalidOperationException()).Content.ReadAsXElementAsync().ConfigureAwait(continueOnCapturedContext: false));
            _contextUrlReducer.RegisterContextInfo(contextInformation);
            return contextInformation;
        }
    }

    /// <summary>
    /// Finds the deepest web whose server-relative URL prefixes the target path, then fetches that
    /// web's context info through the normal uncached path.
    /// </summary>
    [NotNull]
    private async Task<ContextInformation> GetContextInformationWhenUrlIsTooLongUncachedAsync([NotNull] string url, ILogger logger = null)
    {
        // Throws CouldNotDetermineSiteCollectionException when url has no /sites/ segment.
        var siteCollectionUrl = TryGetSiteCollectionUrlFromUrl(url);
        var targetHostRelativeFolderUrl = new CytefenUrl(url).GetHostRelativeUrl().ToString();
        var siteHostUrl = UrlTools.GetHostUrl(siteCollectionUrl);
        using CytefenHttpClient client = await _clientProvider.GetCytefenHttpClientAsync(siteCollectionUrl).ConfigureAwait(continueOnCapturedContext: false);
        string closestWebUrl = siteCollectionUrl;
        bool closerWebFound;
        // Each pass lists the subwebs of closestWebUrl, tries them longest first, and descends
        // into the first whose server-relative URL begins the target path, ignoring case. The loop
        // ends on a pass with no match. For a target /sites/a/b/c/Docs/f, pass one may move from
        // /sites/a to /sites/a/b, pass two to /sites/a/b/c, and pass three ends.
        do
        {
            closerWebFound = false;
            var webCachingRequestUrl = UrlTools.CombineUrls(closestWebUrl, "_api/web/webs?$select=ServerRelativeUrl");
            var subwebsElementAsync = client.GetXElementAsync(webCachingRequestUrl).ConfigureAwait(continueOnCapturedContext: false);
            foreach (var item in (await subwebsElementAsync).Descendants(WebInformation.RestXmlFactory.XmlNames.ServerRelativeUrl).Select(se => se.Value).OrderByDescending((string u) => u.Length))
            {
                if (targetHostRelativeFolderUrl.StartsWith(item, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Subweb URLs are server-relative, so the site collection's host URL is put in
                    // front to rebuild an absolute URL.
                    closestWebUrl = siteHostUrl + item;
                    closerWebFound = true;
                    break;
                }
            }
        }
        while (closerWebFound);
        return await GetContextInformationUncachedAsync(closestWebUrl, logger).ConfigureAwait(continueOnCapturedContext: false);
    }

    [NotNull]
    private static string TryGetSiteCollectionUrlFromUrl([NotNull] string url)
    {
        var sitesIndex = url.IndexOf("/sites/", StringComparison.InvariantCultureIgnoreCase);
        if (sitesIndex > -1)
        {
            var siteEndIndex = url.IndexOf("/", sitesIndex + "/sites/".Length, StringComparison.InvariantCultureIgnoreCase);
            return url.Substring(0, siteEndIndex);
        }

        throw new CouldNotDetermineSiteCollectionException(url);
    }

    private static bool IsExpired(ContextInformation contextInformation)
    {
        if (contextInformation == null)
        {
            return true;
        }

        return DateTime.Now > contextInformation.Expires;
    }

    /// <inheritdoc />
    public async Task<IContextInformation> GetContextInformationAsync(string sharePointUrl)
    {
        return await GetContextInformationAsync(sharePointUrl, null);
    }
}
