/*
 * Hands out HttpClient and GraphServiceClient objects that attach access tokens for the signed-in
 * user, and fetches the tenant's root SharePoint URL and the user's email from Graph. A static
 * constructor builds one shared cache helper, token provider and message handler per API.
 * GetAuthenticatedHttpClient wraps the matching handler in a new HttpClient on every call.
 * SharePoint handlers are built on demand and cached per host. The tenant URL and the email are
 * each fetched once through lazily started tasks. The extension methods at the end map friendly
 * names onto ApiName values.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Cytefen.Authentication.HttpClientProvider;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Lormenex;
using Cytefen.Connect.Common;
using Cytefen.Connect.Common.Constants;
using Cytefen.Connect.Context;
using Cytefen.Connect.LoggerHelp;
using Cytefen.HttpClients.NET.MessageHandlers;
using Cytefen.Logging;
using Cytefen.UrlUtilities;
using Microsoft.Extensions.Logging;
using Microsoft.Graph;
using Microsoft.Identity.Client.Extensions.Msal;
using Nito.AsyncEx;
using Configuration = Cytefen.Connect.Azure.Base.Configuration;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Cytefen.Connect.Controllers.Authentication
{
    /// <summary>
    /// Provides fully-handled authentication logic, and provides HTTP clients as necessary for the client to call the server
    /// </summary>
    public class CytefenConnectHttpClientsProvider : ICytefenConnectHttpClientsProvider
    {
        #region Constructors
            /// <summary>
            /// Statements run in dependency order: the cache helper and Logger must exist before
            /// any token provider is built from them. Instance is created before Logger and the
            /// dictionaries are assigned, which only works because the instance constructor stores
            /// lambdas and reads no static field; making it use one would hit a null. The two
            /// initialized static fields further down are set before this body runs.
            /// </summary>
            static CytefenConnectHttpClientsProvider()
            {
                // Every token provider below, and each SharePoint one created later, receives this
                // same helper, so they all read and write one token cache file.
                MsalCacheHelper = HelperExtensionMethods.CreateMsalCacheHelper(Configuration.CytefenTokenCachePathAndFileName);
                
                Instance = new CytefenConnectHttpClientsProvider();
                Logger = SerilogLogger.CreateLogger<CytefenConnectHttpClientsProvider>();

                // AppSettings returns null for a missing key and new Uri throws on null or
                // relative text, so any missing or relative setting here fails the type
                // initializer and every later use of the class throws TypeInitializationException.
                // Graph and Lormenex have no entry.
                ApiBaseUrlLookup = new Dictionary<CytefenCommonConstants.ApiName, Uri>
                {
                    { CytefenCommonConstants.ApiName.Settings, new Uri(ConfigurationManager.AppSettings["SettingsServiceBaseAddress"], UriKind.Absolute) },
                    { CytefenCommonConstants.ApiName.License, new Uri(ConfigurationManager.AppSettings["LicenseApiBaseUrl"], UriKind.Absolute) },
                    { CytefenCommonConstants.ApiName.Customer, new Uri(ConfigurationManager.AppSettings["ApiServiceHostUrl"], UriKind.Absolute) },
                    { CytefenCommonConstants.ApiName.Logging, new Uri(ConfigurationManager.AppSettings["EmailTrackingServiceBaseAddress"], UriKind.Absolute) },
                };

                // This one provider is shared by the Graph HttpClient handler and the
                // GraphServiceClient authentication provider, so both Graph paths use the same
                // token and scope.
                GraphAccessTokenProvider = new MsalPublicAccessTokenProvider(Configuration.ClientId, Configuration.RedirectUrl, ScopeUtilities.GetScope(CytefenCommonConstants.ApiName.Graph), Logger, MsalCacheHelper);
                GraphAuthenticationProvider = new CytefenConnectGraphAuthenticationProvider(GraphAccessTokenProvider);
                
                // These handlers are created once and shared by every HttpClient handed out for
                // that API. Lormenex gets a plain handler and so sends no access token.
                AuthenticationMessageHandlers = new Dictionary<CytefenCommonConstants.ApiName, HttpMessageHandler>
                {
                    { CytefenCommonConstants.ApiName.Lormenex, new HttpClientHandler() },
                    { CytefenCommonConstants.ApiName.Customer, new AccessTokenDelegatingHandler(new MsalPublicAccessTokenProvider(Configuration.ClientId, Configuration.RedirectUrl, ScopeUtilities.GetScope(CytefenCommonConstants.ApiName.Customer), Logger, MsalCacheHelper)) },
                    { CytefenCommonConstants.ApiName.Logging, new AccessTokenDelegatingHandler(new MsalPublicAccessTokenProvider(Configuration.ClientId, Configuration.RedirectUrl, ScopeUtilities.GetScope(CytefenCommonConstants.ApiName.Logging), Logger, MsalCacheHelper)) },
                    { CytefenCommonConstants.ApiName.Graph, new AccessTokenDelegatingHandler(GraphAccessTokenProvider) },
                    { CytefenCommonConstants.ApiName.License, new AccessTokenDelegatingHandler(new MsalPublicAccessTokenProvider(Configuration.ClientId, Configuration.RedirectUrl, ScopeUtilities.GetScope(CytefenCommonConstants.ApiName.License), Logger, MsalCacheHelper)) },
                    { CytefenCommonConstants.ApiName.Settings, new AccessTokenDelegatingHandler(new MsalPublicAccessTokenProvider(Configuration.ClientId, Configuration.RedirectUrl, ScopeUtilities.GetScope(CytefenCommonConstants.ApiName.Settings), Logger, MsalCacheHelper)) },
                };

                // The OR adds TLS 1.2 to whatever protocols are already enabled instead of
                // replacing them.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            }

            private static MsalCacheHelper MsalCacheHelper { get; } // MSAL needs a static cache helper, because we will create MULTIPLE instances of this object, but would prefer a singular access to the local fileStore.

            public static CytefenConnectHttpClientsProvider Instance { get; }

            /// <summary>
            /// Private, so Instance is the only object of this type.
            /// </summary>
            private CytefenConnectHttpClientsProvider()
            {
                // AsyncLazy runs the factory once, on the first read of Task, and every caller
                // awaits that same task. With default flags a failed first attempt stays cached,
                // and later calls get the same exception.
                _getTenantUrlAsyncLazy = new AsyncLazy<string>(async () =>
                {
                    try
                    {
                        // The Graph client has no BaseAddress, so the request uses the absolute
                        // URL built from Configuration.GraphBaseUrl.
                        var httpClient = this.GetGraphHttpClient();
                        var siteResponse = await httpClient.SendAsync(new HttpRequestMessage(HttpMethod.Get, Configuration.GraphBaseUrl + "/sites/root")).ConfigureAwait(false);
                        var jsonResult = await siteResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                        var site = System.Text.Json.JsonSerializer.Deserialize<Site>(jsonResult);
                        return site.WebUrl;
                    }
                    catch
                    {
                        throw;
                    }
                });

                _getCurrentUserEmailAsyncLazy = new AsyncLazy<string>(async () =>
                {
                    try
                    {
                        var httpClient = this.GetGraphHttpClient();
                        var siteResponse = await httpClient.SendAsync(new HttpRequestMessage(HttpMethod.Get, Configuration.GraphBaseUrl + "/me")).ConfigureAwait(false);
                        var jsonResult = await siteResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                        var graphUser = System.Text.Json.JsonSerializer.Deserialize<User>(jsonResult);
                        // Mail is preferred; when Graph returns it as null, the user principal
                        // name is used instead.
                        return graphUser.Mail ?? graphUser.UserPrincipalName;
                    }
                    catch
                    {
                        throw;
                    }
                });
            }
        #endregion

        #region Implementation of ICytefenConnectHttpClientsProvider
            /// <summary>
            /// Every call after the first gets the same cached task, so only one /sites/root
            /// request is ever sent.
            /// </summary>
            public Task<string> GetTenantUrl()
            {
                return _getTenantUrlAsyncLazy.Task;
            }
            
            public Task<string> GetLoggedInUserEmail()
            {
                return _getCurrentUserEmailAsyncLazy.Task;
            }

            /// <summary>
            /// Example: ApiName.Settings finds its handler and the SettingsServiceBaseAddress URI,
            /// so relative paths resolve against that address. An ApiName with no handler entry
            /// throws ArgumentOutOfRangeException before any client is built.
            /// </summary>
            public HttpClient GetAuthenticatedHttpClient(CytefenCommonConstants.ApiName httpClientType)
            {
                if (!AuthenticationMessageHandlers.TryGetValue(httpClientType, out var authenticationMessageHandler))
                {
                    throw new ArgumentOutOfRangeException(nameof(httpClientType), $"Type: {httpClientType} is not yet supported");
                }

                // The TryGetValue result is ignored on purpose. Lormenex has no entry here, so its
                // client has a null BaseAddress and callers must pass absolute URIs.
                ApiBaseUrlLookup.TryGetValue(httpClientType, out var baseUrl);

                // Passing false for disposeHandler means disposing the returned client leaves the
                // shared handler open for the other clients that use it.
                var httpClient = new HttpClient(authenticationMessageHandler, false)
                {
                    BaseAddress = baseUrl
                };

                return httpClient;
            }

            /// <summary>
            /// A new GraphServiceClient is built on each call, but all of them share the static
            /// authentication provider and its token cache.
            /// </summary>
            public GraphServiceClient GetGraphServiceClient()
            {
                var httpClient = new GraphServiceClient(Configuration.GraphBaseUrl, GraphAuthenticationProvider);

                return httpClient;
            }

            /// <summary>
            /// Only the first call waits for the Graph request; later calls reuse the cached tenant
            /// URL and the cached handler for its host.
            /// </summary>
            public async Task<HttpClient> GetCurrentSharePointHttpClientAsync()
            {
                var spTenantUrl = await GetTenantUrl().ConfigureAwait(false);

                var sharePointHttpClient = GetSharePointHttpClient(spTenantUrl);
                return sharePointHttpClient;
            }

            public HttpClient GetSharePointHttpClient(string absoluteSharePointBaseUrl)
            {
                // A null URL is rejected before parsing, so the CytefenUrl check below always
                // receives a value.
                if (absoluteSharePointBaseUrl == null) throw new ArgumentNullException(nameof(absoluteSharePointBaseUrl));

                // Example: "relative/path" is not absolute and throws ArgumentException before any
                // handler is created or cached.
                var rootUrl = new CytefenUrl(absoluteSharePointBaseUrl);
                if (!rootUrl.IsAbsolute) throw new ArgumentException(nameof(GetSharePointHttpClient) + " must have and absolute url", nameof(absoluteSharePointBaseUrl));

                var baseUri = new Uri(absoluteSharePointBaseUrl, UriKind.Absolute);
                // Lower-casing the key makes host names that differ only in letter case share one
                // handler and one token provider.
                var sharePointHost = rootUrl.FullHost.ToLowerInvariant();

                // Each call gets a new HttpClient with its own BaseAddress, while the handler is
                // shared per host and left open when the client is disposed. GetOrAdd may run the
                // factory more than once under concurrent first calls for one host, keeping only
                // one result.
                return new HttpClient(SharePointAuthenticatedMessageHandlers.GetOrAdd(sharePointHost, CreateSharePointAuthenticatedMessageHandler), false)
                {
                    BaseAddress = baseUri
                };
            }

            /// <summary>
            /// Builds the per-host pipeline. A request passes through the throttling handler first,
            /// then the concurrency limiter, then the token handler.
            /// </summary>
            private HttpMessageHandler CreateSharePointAuthenticatedMessageHandler(string sharePointHost)
            {
                var sharePointLogger = SerilogLogger.CreateLogger<WaitAndRetryOnThrottledHandler>();
                                
                // Example: host value H gives the scopes "H/AllSites.Read" and "H/AllSites.Write",
                // so each host gets a token for its own resource.
                var sharePointScopes = SharePointScopes.Select(s => $"{sharePointHost}/{s}");
                // The class Logger goes to the token provider; sharePointLogger is only given to
                // the throttling handler.
                var spMsalAccessTokenProvider = new MsalPublicAccessTokenProvider(Configuration.ClientId, Configuration.RedirectUrl, sharePointScopes, Logger, MsalCacheHelper);
                var accessTokenHandler = new AccessTokenDelegatingHandler(spMsalAccessTokenProvider);
                // The limiter wraps the token handler and is given the value 2.
                var limitSimultaneousRequests = new LimitSimultaneousRequestsHandler(accessTokenHandler, 2);
                // RateLimitWhenPercentageCapacityLeft is set to 10, and the limiter is plugged in
                // as the inner handler through the object initializer.
                var rateLimitAwarwareHandler = new WaitAndRetryOnThrottledHandler(new WaitAndRetryOnThrottledHandlerOptions { RateLimitWhenPercentageCapacityLeft = 10 }, sharePointLogger)
                {
                    InnerHandler = limitSimultaneousRequests
                };
                return rateLimitAwarwareHandler;
            }

            /// <summary>
            /// The email is awaited and stored in the shared context before the SharePoint step
            /// starts, so the context is set even if the SharePoint lookup then fails.
            /// </summary>
            public async Task SetMagicUserEmailIdValueAndPreLoadSharePointHttpClientAsync()
            {
                var cytefenConnectContext = CytefenConnectContext.Instance;
                var userEmail = await GetLoggedInUserEmail().ConfigureAwait(false);
                cytefenConnectContext.UserEmailId = userEmail;

                // The client is discarded; the call runs only to start the tenant URL lookup and
                // cache the SharePoint handler for that host.
                await GetCurrentSharePointHttpClientAsync().ConfigureAwait(false);
            }

        #endregion

        #region Static Members
            private static readonly ILogger Logger;

            private static readonly IReadOnlyDictionary<CytefenCommonConstants.ApiName, Uri> ApiBaseUrlLookup;

            private static readonly IAccessTokenProvider GraphAccessTokenProvider;

            private static readonly Microsoft.Graph.IAuthenticationProvider GraphAuthenticationProvider;

            private static readonly IReadOnlyDictionary<CytefenCommonConstants.ApiName, HttpMessageHandler> AuthenticationMessageHandlers;

            /// <summary>
            /// Keyed by lower-cased host, filled by GetSharePointHttpClient. Entries are only
            /// added, never removed here, so it holds one handler per distinct host seen.
            /// </summary>
            private static readonly ConcurrentDictionary<string, HttpMessageHandler> SharePointAuthenticatedMessageHandlers = new ConcurrentDictionary<string, HttpMessageHandler>();

            /// <summary>
            /// Combined with each host in CreateSharePointAuthenticatedMessageHandler to form the
            /// requested SharePoint scopes.
            /// </summary>
            private static readonly IReadOnlyList<string> SharePointScopes = new[] { "AllSites.Read", "AllSites.Write"  };
        #endregion

        #region Private Fields
            /// <summary>
            /// Both are assigned in the instance constructor and start their Graph request only
            /// when GetTenantUrl or GetLoggedInUserEmail is first called.
            /// </summary>
            private readonly AsyncLazy<string> _getTenantUrlAsyncLazy;
            private readonly AsyncLazy<string> _getCurrentUserEmailAsyncLazy;
        #endregion

    }

    /// <summary>
    /// Provides methods to more easily get named HTTP clients
    /// </summary>
    public static class CytefenConnectHttpClientsProviderExtensionMethods
    {
        /// <summary>
        /// Gets an HTTP client preconfigured to talk to microsoft graph, and authenticated for the current logged-in user
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        public static HttpClient GetGraphHttpClient(this CytefenConnectHttpClientsProvider provider)
        {
            // Each helper below checks for null first, then forwards one fixed ApiName to
            // GetAuthenticatedHttpClient.
            if (provider == null) throw new ArgumentNullException(nameof(provider));

            var httpClient = provider.GetAuthenticatedHttpClient(CytefenCommonConstants.ApiName.Graph);
            return httpClient;
        }

        /// <summary>
        /// Gets an HTTP client preconfigured to talk to the Evdera Contacts API, and authenticated for the current logged-in user
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        public static HttpClient GetContactsHttpClient(this CytefenConnectHttpClientsProvider provider)
        {
            if (provider == null) throw new ArgumentNullException(nameof(provider));

            // The Contacts client maps to ApiName.Customer, so it uses the ApiServiceHostUrl base
            // address.
            var httpClient = provider.GetAuthenticatedHttpClient(CytefenCommonConstants.ApiName.Customer);
            return httpClient;
        }

        /// <summary>
        /// Gets an HTTP client preconfigured to talk to the EvdeRa Settings API, and authenticated for the current logged-in user
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        public static HttpClient GetSettingsHttpClient(this CytefenConnectHttpClientsProvider provider)
        {
            if (provider == null) throw new ArgumentNullException(nameof(provider));

            var httpClient = provider.GetAuthenticatedHttpClient(CytefenCommonConstants.ApiName.Settings);
            return httpClient;
        }

        /// <summary>
        /// Gets an HTTP client preconfigured to talk to the EvdeRa License API, and authenticated for the current logged-in user
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        public static HttpClient GetLicenseHttpClient(this CytefenConnectHttpClientsProvider provider)
        {
            if (provider == null) throw new ArgumentNullException(nameof(provider));

            var httpClient = provider.GetAuthenticatedHttpClient(CytefenCommonConstants.ApiName.License);
            return httpClient;
        }

        /// <summary>
        /// Gets an HTTP client preconfigured to talk to the EvdeRa Email Tracking API, and authenticated for the current logged-in user
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        public static HttpClient GetEmailTrackingHttpClient(this CytefenConnectHttpClientsProvider provider)
        {
            if (provider == null) throw new ArgumentNullException(nameof(provider));

            // The Email Tracking client maps to ApiName.Logging and uses the
            // EmailTrackingServiceBaseAddress setting.
            var httpClient = provider.GetAuthenticatedHttpClient(CytefenCommonConstants.ApiName.Logging);
            return httpClient;
        }
    }
}
