/*
 * Fetches site collection users through REST calls and caches the parsed results. Each public
 * method first resolves its URL to context information, so any URL inside one site collection maps
 * to the same site collection URL. That URL then picks the HTTP client and forms the cache keys.
 * Responses are read as XML and turned into UserInformation by UserInformation.RestXmlFactory,
 * while ensuring a user posts JSON with the form digest from the context information. A static
 * cache shares one instance per client provider, and each instance keeps its own one-day caches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.HttpClients.Exceptions;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;

namespace Cytefen.Restful.Shenanigans.Information.User
{
    /// <summary>Provides support for retrieving user information</summary>
    public class UserOperationProvider
    {
        /// <summary>
        /// Keyed by the CytefenHttpClientProvider instance, so callers passing the same provider
        /// reuse one UserOperationProvider, together with its instance caches, until the entry
        /// expires.
        /// </summary>
        [NotNull] private static readonly IAppCache PerAzureContextProviderUserInformationProviderCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        /// <summary>
        /// Creates helper instances for retrieving information concerning user information. If there is a cached instance for the specific parameteres that one will be used instead.
        /// </summary>
        [NotNull]
        public static UserOperationProvider GetOrCreateItemInformationProvidersForAzureContextProvider([NotNull] CytefenHttpClientProvider contextProvider)
        {
            if (contextProvider == null) { throw new ArgumentNullException(nameof(contextProvider)); }

            // CacheTimeToLive is read inside the factory when it runs, after all static
            // initializers have finished, so its later declaration does not leave it unset here.
            return PerAzureContextProviderUserInformationProviderCache.GetOrAdd(contextProvider, ce =>
            {
                ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                return new UserOperationProvider(contextProvider);
            });
        }

        [NotNull] private readonly CytefenHttpClientProvider _contextProvider;
        [NotNull] private readonly ContextInformationProvider _contextInformationProvider;

        /// <summary>Creates an instance of the UserInformationProvider</summary>
        public UserOperationProvider([NotNull] CytefenHttpClientProvider contextProvider)
        {
            _contextProvider = contextProvider ?? throw new ArgumentNullException(nameof(contextProvider));
            _contextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(contextProvider);
        }

        private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromDays(1);

        /// <summary>
        /// Holds two kinds of entries in one key space. A site collection URL maps to the task for
        /// all its users, and a full API URL (GetUserById or CurrentUser) maps to a one-item list.
        /// The keys do not clash because the API URLs extend the site URL with a path.
        /// </summary>
        [NotNull] private readonly IAppCache _userInformationCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        [NotNull, ItemNotNull]
        public async Task<IReadOnlyList<UserInformation>> GetSiteCollectionUsersAsync([NotNull] string url)
        {
            IContextInformation contextInformation = await _contextInformationProvider.GetContextInformationAsync(url).ConfigureAwait(false);
            var siteCollectionUrl = contextInformation.SiteFullUrl;
            // The cached value is the task itself, so later calls for any URL in the same site
            // collection await that same task instead of sending another request.
            return await _userInformationCache.GetOrAdd(siteCollectionUrl, ce =>
            {
                ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                return GetSiteCollectionUsersUncachedInternalAsync(siteCollectionUrl);
            }).ConfigureAwait(false);
        }

        [NotNull, ItemNotNull]
        private async Task<IReadOnlyList<UserInformation>> GetSiteCollectionUsersUncachedInternalAsync([NotNull] string siteCollectionFullUrl)
        {
            var userInformationQueryUrl = UrlTools.CombineUrls(siteCollectionFullUrl, @"_api/Web/SiteUsers");
            using (var client = await _contextProvider.GetCytefenHttpClientAsync(siteCollectionFullUrl).ConfigureAwait(false))
            {
                XElement rootNode = await client.GetXElementAsync(userInformationQueryUrl).ConfigureAwait(false);
                // Each Atom entry child of the root becomes one user. An entry without
                // content/properties makes Create throw, which fails the whole list instead of
                // skipping that entry.
                return rootNode.Elements(UserInformation.RestXmlFactory.XmlNames.Entry)
                    .Select(entryElement => UserInformation.RestXmlFactory.Create(entryElement))
                    .ToList();
            }
        }

        [NotNull, ItemNotNull]
        private async Task<IReadOnlyList<UserInformation>> GetUserByIdUncachedInternalAsync([NotNull] string siteCollectionFullUrl, [NotNull] string apiFullUrl)
        {
            using (var client = await _contextProvider.GetCytefenHttpClientAsync(siteCollectionFullUrl).ConfigureAwait(false))
            {
                XElement rootElement = await client.GetXElementAsync(apiFullUrl).ConfigureAwait(false);
                // The response root is the single entry itself, so it is parsed directly. It is
                // wrapped in a list to match the value type that _userInformationCache also holds
                // for full user lists.
                return new List<UserInformation> {UserInformation.RestXmlFactory.Create(rootElement)};
            }
        }

        /// <summary>
        /// Two levels: the site collection URL maps to a MemoryCache, which maps the identifier to
        /// the ensured user. Identifier keys compare as ordinary case-sensitive strings. Outer
        /// entries get no expiration here; only the inner ones expire after a day.
        /// </summary>
        [NotNull] private readonly IAppCache PerSiteClaimsEncodedPrincipalIdentifiers = CachingHelpers.CreateIsolatedMemoryAppCache();

        // SharePoint bug: For JSON payload, the CytefenUrl needs to be decoded. For url parameters (e.g. /_api/Web/SiteUsers(decoded_cytefen_url)) it needs to be encoded though
        [NotNull] private static readonly string EnsureUserOrGroupJsonPayloadTemplate = "{{ \"logonName\": \"{0}\" }}";

        /// <summary>
        /// Posts the identifier to ensureUser for the web that the URL resolves to, then parses the
        /// returned entry, with no caching. Arguments are checked in this order: a null identifier
        /// gives ArgumentNullException, a blank one gives ArgumentOutOfRangeException, then a null
        /// webUrl gives ArgumentNullException.
        /// </summary>
        [NotNull, ItemCanBeNull]
        public async Task<UserInformation> EnsureUserOrGroupUncached([NotNull] string webUrl, [NotNull] string userOrGroupIdentifier)
        {
            if (userOrGroupIdentifier == null) { throw new ArgumentNullException(nameof(userOrGroupIdentifier)); }

            if (string.IsNullOrWhiteSpace(userOrGroupIdentifier)) { throw new ArgumentOutOfRangeException(nameof(userOrGroupIdentifier)); }

            if (webUrl == null) { throw new ArgumentNullException(nameof(webUrl)); }

            IContextInformation contextInformation = await _contextInformationProvider.GetContextInformationAsync(webUrl).ConfigureAwait(false);
            string siteCollectionUrl = contextInformation.SiteFullUrl;
            // The web's full URL is reduced to a host-relative path before the ensureUser endpoint
            // is appended.
            webUrl = new CytefenUrl(contextInformation.WebFullUrl).GetHostRelativeUrl().ToString();
            // POST requests need this digest, which is sent in the X-RequestDigest header below.
            string requestDigest = contextInformation.FormDigestValue;

            var queryUrl = UrlTools.CombineUrls(webUrl, @"_api/web/ensureUser");
            string jsonPayload = string.Format(CultureInfo.InvariantCulture, EnsureUserOrGroupJsonPayloadTemplate, JsonEncodedText.Encode(userOrGroupIdentifier).ToString());

            try
            {
                using (var client = await _contextProvider.GetCytefenHttpClientAsync(siteCollectionUrl).ConfigureAwait(false))
                {
                    var jsonContent = new StringContent(jsonPayload, Encoding.UTF8)
                    {
                        Headers = {ContentType = RequestJsonHelper.VerboseJsonHeaderValue}
                    };
                    // see https://stackoverflow.com/questions/35417965/sharepoint-2013-rest-api-return-form-digest-from-inside-doc-library - POST requires sending the request digest in the header
                    var requestMessage = new HttpRequestMessage(HttpMethod.Post, queryUrl)
                    {
                        Content = jsonContent
                    };
                    requestMessage.Headers.Add("X-RequestDigest", requestDigest);
                    requestMessage.Headers.Add("X-HTTP-Method", "POST");
                    using (HttpResponseMessage response = await client.SendAsync(requestMessage).ConfigureAwait(false))
                    {
                        XElement rootNode = await response.Content.ReadAsXElementAsync().ConfigureAwait(false);
                        return UserInformation.RestXmlFactory.Create(rootNode);
                    }
                }
            }
            catch (HttpRequestExceptionWithCode exception)
            {
                // These values are only compared with the exception's HResult and with text in the
                // response body.
                const int eUserNotFoundHResult = -2146233088;
                const int eSiteGroupNotFoundInDatabase = -2146232832;

                // A 400 with the first HResult, or a 500 whose body contains the decimal text of
                // the second constant, becomes UserOrGroupNotFoundException. A null body counts as
                // no match.
                if (
                    (exception.StatusCode == 400 && exception.HResult == eUserNotFoundHResult) // user not found
                    || (exception.StatusCode == 500 && (exception.ResponseBody?.Contains(eSiteGroupNotFoundInDatabase.ToString(CultureInfo.InvariantCulture)) ?? false))
                ) // group not found
                {
                    throw new UserOrGroupNotFoundException(userOrGroupIdentifier, siteCollectionUrl);
                }

                // Any other failure is rethrown with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Cached form of EnsureUserOrGroupUncached with the same argument checks, so a repeated
        /// identifier within one site collection skips the POST for a day.
        /// </summary>
        [NotNull, ItemCanBeNull]
        public async Task<UserInformation> EnsureUserOrGroup([NotNull] string webUrl, [NotNull] string userOrGroupIdentifier)
        {
            if (userOrGroupIdentifier == null) { throw new ArgumentNullException(nameof(userOrGroupIdentifier)); }

            if (string.IsNullOrWhiteSpace(userOrGroupIdentifier)) { throw new ArgumentOutOfRangeException(nameof(userOrGroupIdentifier)); }

            if (webUrl == null) { throw new ArgumentNullException(nameof(webUrl)); }

            IContextInformation contextInformation = await _contextInformationProvider.GetContextInformationAsync(webUrl).ConfigureAwait(false);
            string siteCollectionUrl = contextInformation.SiteFullUrl;
            webUrl = new CytefenUrl(contextInformation.WebFullUrl).GetHostRelativeUrl().ToString();

            // Unlike the user list cache, the inner MemoryCache stores the awaited
            // UserInformation, not the task.
            var theResult = await PerSiteClaimsEncodedPrincipalIdentifiers
                .GetOrAdd(siteCollectionUrl, ce => new MemoryCache(new MemoryCacheOptions()))
                .GetOrCreateAsync(userOrGroupIdentifier, ce =>
                {
                    ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                    return EnsureUserOrGroupUncached(webUrl, userOrGroupIdentifier);
                })
                .ConfigureAwait(false);

            return theResult;
        }

        /// <summary>Gets a user by the specified id</summary>
        [NotNull, ItemNotNull]
        public async Task<UserInformation> GetUserByIdAsync([NotNull] string url, int id)
        {
            // The id is checked before the URL, so an id of 0 together with a blank URL reports
            // the id.
            if (id <= 0) { throw new ArgumentException("id must be greater than 0"); }

            if (string.IsNullOrWhiteSpace(url)) { throw new ArgumentNullException(nameof(url)); }

            IContextInformation contextInformation = await _contextInformationProvider.GetContextInformationAsync(url).ConfigureAwait(false);
            var siteCollectionUrl = contextInformation.SiteFullUrl;
            // For id 7 the key and request URL is the site collection URL followed by
            // /_api/Web/GetUserById(7), so entries are kept per site collection and id.
            string apiUrl = $"{siteCollectionUrl}/_api/Web/GetUserById({id})";

            IReadOnlyList<UserInformation> theResultList = await _userInformationCache.GetOrAddAsync(apiUrl, ce =>
            {
                ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                return GetUserByIdUncachedInternalAsync(siteCollectionUrl, apiUrl);
            }).ConfigureAwait(false);

            if (theResultList.Count == 0)
            {
                throw new InvalidOperationException($"Could not get user by id {id} in site {siteCollectionUrl} (sourceurl: {url})");
            }

            return theResultList.First();
        }

        /// <summary>Gets the current user</summary>
        [NotNull, ItemNotNull]
        public async Task<UserInformation> GetCurrentUserAsync([NotNull] string url)
        {
            if (string.IsNullOrWhiteSpace(url)) { throw new ArgumentNullException(nameof(url)); }

            IContextInformation contextInformation = await _contextInformationProvider.GetContextInformationAsync(url).ConfigureAwait(false);
            var siteCollectionUrl = contextInformation.SiteFullUrl;
            // The key names no user. The cache belongs to this instance, which is bound to one
            // client provider, so the cached current user is kept per provider and site
            // collection.
            var apiUrl = siteCollectionUrl + "/_api/Web/CurrentUser";

            IReadOnlyList<UserInformation> theResultList = await _userInformationCache.GetOrAddAsync(apiUrl, ce =>
            {
                ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                return GetUserByIdUncachedInternalAsync(siteCollectionUrl, apiUrl);
            }).ConfigureAwait(false);
            if (theResultList.Count == 0)
            {
                throw new InvalidOperationException($"Could not get current user in site {siteCollectionUrl} (sourceurl: {url})");
            }

            return theResultList.First();
        }
    }
}
