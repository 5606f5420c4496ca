/*
 * Talks to SharePoint REST endpoints for a web: it reads web information (by site URL and web id,
 * or by web URL), turns comments on or off for a page's list item, and lists a web's lists. Most
 * calls first resolve the relevant web and site URLs through the context web provider. The POST
 * calls start fetching a request digest at the same moment, so the two lookups overlap. HTTP
 * clients come from the client provider, keyed by a URL. List results are cached per resolved web
 * URL in a per-instance cache, while a static cache hands out one provider per client provider
 * object.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Information.Capabilities;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.Restful.Shenanigans.Tools;
using Microsoft.Extensions.Caching.Memory;
using Cytefen.SharePoint.Abstractions.Services.ContextInformation;
using Cytefen.SharePoint.Abstractions.Services;
using Cytefen.SharePoint.Abstractions.Services.WebInformation;
using Cytefen.SharePoint.Abstractions.Model.Lists;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.UrlUtilities;
using Cytefen.Restful.Shenanigans.Extensions.Json;
using System.Text.Json;
using System.Collections.Generic;
using CommunityToolkit.Diagnostics;
using Cytefen.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Information.Web
{
    [PublicAPI]
    public class WebOperationProvider : IListsReader
    {
        /// <summary>
        /// Static, so it is shared by every instance; it maps a client provider object to the
        /// provider built for it, and each entry expires one day after creation.
        /// </summary>
        [NotNull]
        static readonly IAppCache PerCytefenHttpClientProviderWebInformationProviderCache = CachingHelpers.CreateIsolatedMemoryAppCache();
        static readonly TimeSpan PerCytefenHttpClientProviderWebInformationProviderCacheTimeToLive = TimeSpan.FromDays(1);
        [NotNull]
        readonly CytefenHttpClientProvider _clientProvider;
        [NotNull]
        readonly IContextWebProvider _contextWebProvider;
        [NotNull]
        readonly IRequestDigestProvider _requestDigestProvider;
        [NotNull]
        readonly ISharePointCapabilitiesProvider _capabilitiesProvider;
        /// <summary>
        /// Per-instance cache used only by GetListsAsync, so providers built separately do not
        /// share list results; entries expire two hours after creation.
        /// </summary>
        [NotNull]
        readonly IAppCache MemoryCache = CachingHelpers.CreateIsolatedMemoryAppCache();
        readonly TimeSpan MemoryCacheTimeToLive = TimeSpan.FromHours(2);


        /// <summary>
        /// Repeated calls with the same client provider object get the same instance, and so share
        /// its list cache, until the one-day entry expires and a new provider is built. A null
        /// argument throws before the cache is touched.
        /// </summary>
        [NotNull]
        public static WebOperationProvider GetOrCreateWebInformationProviderForAzureContextProvider([NotNull] CytefenHttpClientProvider clientProvider)
        {
            if (clientProvider == null)
                throw new ArgumentNullException(nameof(clientProvider));

            return PerCytefenHttpClientProviderWebInformationProviderCache.GetOrAdd(clientProvider, ce =>
            {
                ce.AbsoluteExpirationRelativeToNow = PerCytefenHttpClientProviderWebInformationProviderCacheTimeToLive;

                return new WebOperationProvider(clientProvider);
            });
        }

        /// <summary>
        /// Obtains each collaborator from its own per-client-provider factory, so every provider
        /// built from one client provider reuses those collaborators.
        /// </summary>
        public WebOperationProvider([NotNull] CytefenHttpClientProvider clientProvider) : this(clientProvider, ContextUrlsProvider.GetOrCreateContextUrlsProviderForCytefenHttpClientProvider(clientProvider), RequestDigestProvider.GetOrCreateRequestDigestProviderForCytefenHttpClientProvider(clientProvider), SharePointCapabilitiesProvider.GetOrCreateSharePointCapabilitiesProviderForCytefenHttpClientProvider(clientProvider))
        {
        }

        public WebOperationProvider([NotNull] CytefenHttpClientProvider clientProvider, [NotNull] IContextWebProvider contextWebProvider, [NotNull] IRequestDigestProvider requestDigestProvider, [NotNull] ISharePointCapabilitiesProvider capabilitiesProvider)
        {
            Guard.IsNotNull(clientProvider, nameof(clientProvider));
            Guard.IsNotNull(contextWebProvider, nameof(contextWebProvider));
            Guard.IsNotNull(requestDigestProvider, nameof(requestDigestProvider));
            Guard.IsNotNull(capabilitiesProvider, nameof(capabilitiesProvider));

            _clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
            _contextWebProvider = contextWebProvider;
            _requestDigestProvider = requestDigestProvider;
            _capabilitiesProvider = capabilitiesProvider;

        }
        /// <summary>
        /// Opens a web inside a site collection by its id. The request is a POST carrying the form
        /// digest, and the XML response is parsed into WebInformation.
        /// </summary>
        public async Task<WebInformation> GetWebInformationAsync(string siteUrl, Guid webId)
        {
            // Started without awaiting, so the digest request runs while the context lookup is
            // awaited.
            var requestDigestTask = _requestDigestProvider.GetRequestDigestAsync(siteUrl);
            var contextInfo = await _contextWebProvider.GetContextWebInformationAsync(siteUrl)
                .ConfigureAwait(false);
            var requestDigest = await requestDigestTask.ConfigureAwait(false);
            // Replaced with the resolved site collection URL, so the query and the client target
            // the site root even when the caller passed a deeper URL.
            siteUrl = contextInfo.SiteFullUrl;
            // The "D" format writes the id as 32 hex digits in hyphenated groups, e.g.
            // GUID'0f8fad5b-d9cb-469f-a165-70867728950e'.
            var query = UrlTools.CombineUrls(siteUrl, $"_api/site/openWebById(GUID'{webId:D}')");
            using var client = await this._clientProvider.GetCytefenHttpClientAsync(siteUrl).ConfigureAwait(false);
            using var request = new HttpRequestMessage(HttpMethod.Post, query);
            request.Headers.Add("X-RequestDigest", requestDigest.FormDigestValue);
            request.Headers.Add("X-HTTP-Method", "POST");
            using var response = await client.SendAsync(request).ConfigureAwait(false);
            // EnsureSuccessStatusCode throws HttpRequestException on a non-success status;
            // otherwise the same response is read.
            using var httpResponseMessage = response.EnsureSuccessStatusCode() ?? throw new InvalidOperationException();
            return WebInformation.RestXmlFactory.CreateWebInformation(await httpResponseMessage.Content.ReadAsXElementAsync()
                .ConfigureAwait(false));
        }

        /// <summary>
        /// Sets the comments-disabled flag on the list item behind a page file. Any non-success
        /// reply is raised as EnableCommentsException.
        /// </summary>
        public async Task EnableCommentsOnWebPageAsync(string absolutePageUrl, bool enable)
        {
            if (string.IsNullOrWhiteSpace(absolutePageUrl))
            {
                throw new ArgumentNullException(nameof(absolutePageUrl));
            }

            var fileCytefenUrl = new CytefenUrl(absolutePageUrl);
            // Rejects the URL only when it is relative and also has a query string; all other
            // combinations continue.
            if (!fileCytefenUrl.IsAbsolute && !string.IsNullOrWhiteSpace(fileCytefenUrl.QueryString))
            {
                throw new ArgumentException("page url must be absolute path without query parameters");
            }

            // The digest and the context are resolved from the page's folder rather than from the
            // file URL itself.
            var justPageLocationCytefenUrl = fileCytefenUrl.GetUrlWithoutFile();

            var requestDigestTask = this._requestDigestProvider.GetRequestDigestAsync(justPageLocationCytefenUrl);
            var contextInformation = await this._contextWebProvider.GetContextWebInformationAsync(justPageLocationCytefenUrl)
                .ConfigureAwait(false);
            var requestDigest = await requestDigestTask.ConfigureAwait(false);
            // The REST call is made against the web that contains the page, not the site
            // collection root.
            var hostUrl = contextInformation.WebFullUrl;
            // The host-relative file path is encoded and passed through the @f alias, so special
            // characters in the path do not break the decodedUrl parameter.
            var relativePathForRest = RestfulUrlTools
                .EncodeValueForRestDecodedUrlParameter(fileCytefenUrl.GetHostRelativeUrl());
            var query = UrlTools.CombineUrls(hostUrl, $@"/_api/web/GetFileByServerRelativePath(decodedUrl=@f)/ListItemAllFields/SetCommentsDisabled?@f='{relativePathForRest}'");
            // The endpoint takes a "disabled" flag, so the value is inverted: enable = true
            // produces { "value": false }. bool.ToString gives "True" or "False", and ToLower
            // turns it into a JSON literal.
            var body = $"{{ \"value\": {(!enable).ToString().ToLower()} }}";
            using var client = await this._clientProvider.GetCytefenHttpClientAsync(hostUrl).ConfigureAwait(false);
            using var httpContent = new StringContent(body);
            using var request = new HttpRequestMessage(HttpMethod.Post, query) {Content = httpContent};
            request.Headers.Add("X-RequestDigest", requestDigest.FormDigestValue);
            // Replaces StringContent's default text/plain content type with verbose OData JSON.
            request.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json;odata=verbose");
            using var response = await client.SendAsync(request).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                throw new EnableCommentsException(await response.Content.ReadAsStringAsync(), enable);
            }
        }

        /// <summary>
        /// An absolute, well-formed URL is used as both the web URL and the client key without any
        /// lookup. Any other input is resolved through the context provider to the web and site
        /// URLs. The reply to GET /_api/web is parsed from XML.
        /// </summary>
        public async Task<WebInformation> GetWebInformationAsync(string webUrl)
        {
            var siteFullUrl = webUrl;
            if (!Uri.IsWellFormedUriString(webUrl, UriKind.Absolute))
            {
                var info = await _contextWebProvider.GetContextWebInformationAsync(webUrl)
                    .ConfigureAwait(false);

                webUrl = info.WebFullUrl;
                siteFullUrl = info.SiteFullUrl;
            }

            using var client = await this._clientProvider.GetCytefenHttpClientAsync(siteFullUrl).ConfigureAwait(false);
            var query = webUrl + "/_api/web";
            using var request = new HttpRequestMessage(HttpMethod.Get, query);
            using var response = await client.SendAsync(request).ConfigureAwait(false);
            using var httpResponseMessage = response.EnsureSuccessStatusCode() ?? throw new InvalidOperationException();
            return WebInformation.RestXmlFactory.CreateWebInformation(await httpResponseMessage.Content.ReadAsXElementAsync()
                .ConfigureAwait(false));
        }

        /// <summary>
        /// Resolves the web first, so different paths inside the same web share one cache key,
        /// "GetLists|" followed by the web's full URL. On a miss, the uncached loader runs and its
        /// result is kept for two hours.
        /// </summary>
        public async Task<IReadOnlyCollection<IMinimalListInformation>> GetListsAsync(string absoluteWebPath)
        {
            Guard.IsNotNullOrWhiteSpace(absoluteWebPath, nameof(absoluteWebPath));

            var context = await this._contextWebProvider.GetContextWebInformationAsync(absoluteWebPath)
                .ConfigureAwait(false);
            var webUrl = context.WebFullUrl;

            var cacheKey = $"GetLists|{webUrl}";

            var lists = await this.MemoryCache.GetOrAddAsync(
                    cacheKey,
                    entry =>
                    {
                        entry.AbsoluteExpirationRelativeToNow = this.MemoryCacheTimeToLive;
                        return this.GetListsUncachedAsync(webUrl);
                    })
                .ConfigureAwait(false);

            return lists;
        }

        /// <summary>
        /// Builds one GET for the web's lists and maps each entry to MinimalListInformation. It
        /// resolves the context again because the caller's path may not be the web URL itself.
        /// </summary>
        [Pure]
        [ItemNotNull]
        [NotNull]
        internal async Task<IReadOnlyCollection<IMinimalListInformation>> GetListsUncachedAsync(
            [NotNull] string absoluteWebPath)
        {
            Guard.IsNotNullOrWhiteSpace(absoluteWebPath, nameof(absoluteWebPath));

            var context = await this._contextWebProvider.GetContextWebInformationAsync(absoluteWebPath)
                .ConfigureAwait(false);
            var siteFullUrl = context.SiteFullUrl;
            var hostUrl = siteFullUrl.GetFullHost();

            var capabilities = await this._capabilitiesProvider.GetCapabilitiesAsync(siteFullUrl)
                .ConfigureAwait(false);
            // Servers that support resource paths expose RootFolder/ServerRelativePath, an object;
            // older ones expose RootFolder/ServerRelativeUrl, a string. The same name feeds both
            // $select and $expand.
            var rootFolderPathPropertyName = capabilities.SupportsResourcePaths ? "Path" : "Url";


            var requestUrl = context.WebFullUrl + "/_api/web/lists?$select=Id,BaseType,Title,Hidden,RootFolder/ServerRelative" +
                             rootFolderPathPropertyName + "&$expand=RootFolder/ServerRelative" + rootFolderPathPropertyName;

            // Unlike the other methods, this client is keyed by the bare host of the site URL.
            var client = await this._clientProvider.GetCytefenHttpClientAsync(hostUrl).ConfigureAwait(false);
            var request = new HttpRequestMessage(HttpMethod.Get, requestUrl);
            // The nometadata format returns a top-level "value" array of plain list objects, which
            // the loop below reads.
            request.Headers.Accept.ParseAdd("application/json;odata=nometadata");

            var response = await client.SendAsync(request).ConfigureAwait(false);
            await response.ThrowExceptionOnFail();
            var contentAsJson = await response.Content.ReadAsStringAsync();

            var jsonDocOfValues = JsonDocument.Parse(contentAsJson);
            var jsonElementsOfValues = jsonDocOfValues.RootElement.GetPropertyAsEnumerableOfJsonElements("value");

            var lists = new System.Collections.Generic.List<IMinimalListInformation>();
            foreach (var listJsonElement in jsonElementsOfValues)
            {
                var rootFolderJsonElement = listJsonElement.GetPropertyAsJsonElement("RootFolder");

                // Must match the property chosen above: with resource paths the path sits in
                // ServerRelativePath.DecodedUrl, otherwise it is the ServerRelativeUrl string.
                var serverRelativePath  = capabilities.SupportsResourcePaths
                    ? rootFolderJsonElement.GetPropertyAsJsonElement("ServerRelativePath")
                        .GetPropertyAsString("DecodedUrl")
                    : rootFolderJsonElement.GetPropertyAsString("ServerRelativeUrl");

                // The host plus a server-relative path such as /sites/a/Lists/Tasks gives the
                // list's full URL, always with a trailing slash.
                var listFullUrl = hostUrl.CombineUrls(serverRelativePath).EnsureEndsWithSlash();

                var id = Guid.Parse(listJsonElement.GetPropertyAsString("Id"));
                var title = listJsonElement.GetPropertyAsString("Title");
                // The integer is cast straight to ListBaseType; C# enum casts do not fail, so an
                // unknown number yields an unnamed enum value.
                var baseTypeInt = listJsonElement.GetPropertyAsInt("BaseType");
                var hidden = listJsonElement.GetPropertyAsBool("Hidden");
                lists.Add(new MinimalListInformation(id, listFullUrl, title, (ListBaseType) baseTypeInt, hidden));
            }

            return lists;
        }
    }
}
