/*
 * Resolves a SharePoint list URL, folder URL or list id to a ListInformation object by calling the
 * REST getList or lists(guid) endpoint and parsing the XML reply. One instance is kept per
 * CytefenHttpClientProvider in a static cache. Each instance has its own caches for path lookups
 * and id lookups, and entries in all of these caches expire 24 hours after they are added. The
 * one-argument path lookup reduces the URL with the shared context URL reducer and asks the
 * context information provider for the web URL. Once it has the list, it registers the combined
 * site, web and list URLs back with that reducer.
 */
using CommunityToolkit.Diagnostics;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.HttpClients.Exceptions;
using Cytefen.Migrator.SharePoint.Common.Tools;
using Cytefen.Restful.Shenanigans.Information.Capabilities;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.Folder;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Exceptions;
using Cytefen.SharePoint.Abstractions.Model;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using Cytefen.UrlUtilities;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cytefen.Restful.Shenanigans.Information.List
{
    [PublicAPI]
    public class ListOperationProvider
    {
        /// <summary>
        /// Returns the instance cached for this provider, building it on the first call. After the
        /// 24-hour absolute expiry, the next call builds a fresh instance whose path and id caches
        /// start empty.
        /// </summary>
        [NotNull]
        public static ListOperationProvider GetOrCreateListInformationProvidersForAzureContextProvider([NotNull] CytefenHttpClientProvider contextProvider)
        {
            if(contextProvider == null) throw new ArgumentNullException(nameof(contextProvider));

            return PerAzureContextProviderListInformationCache.GetOrAdd(
                contextProvider, ce =>
                {
                    ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                    var contextInformationProvider = new ListOperationProvider(contextProvider);
                    return contextInformationProvider;
                });
        }

        /// <summary>
        /// Keyed by the CytefenHttpClientProvider instance itself, so two distinct provider objects
        /// get separate ListOperationProvider instances even when they point at the same tenant.
        /// </summary>
        [NotNull]
        private static readonly IAppCache PerAzureContextProviderListInformationCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24);

        [NotNull]
        private readonly CytefenHttpClientProvider _contextProvider;

        [NotNull]
        private readonly ContextInformationProvider _contextInformationProvider;

        [NotNull]
        private readonly IContextUrlReducer _contextUrlReducer;

        /// <summary>
        /// Keyed by the normalized list or folder URL only. Both string overloads of
        /// GetListInformationAsync read and fill this same cache, so an entry added by one is
        /// returned by the other.
        /// </summary>
        [NotNull]
        private readonly IAppCache _listInformationCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        /// <summary>
        /// Keyed by list Guid alone. The webUrl passed on the first request for an id decides which
        /// web is queried, and later calls with another webUrl get that cached result.
        /// </summary>
        [NotNull]
        private readonly IAppCache _listInformationByIdCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        /// <summary>
        /// Takes the shared context information provider and URL reducer for the same client
        /// provider through their own GetOrCreate methods, so they share state with other users of
        /// that provider.
        /// </summary>
        public ListOperationProvider([NotNull] CytefenHttpClientProvider cytefenHttpClientProvider)
        {
            _contextProvider = cytefenHttpClientProvider ?? throw new ArgumentNullException(nameof(cytefenHttpClientProvider));
            _contextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(cytefenHttpClientProvider);
            _contextUrlReducer = ContextUrlReducer.GetOrCreateContextUrlReducerForCytefenHttpClientProvider(cytefenHttpClientProvider);
        }

        [Pure]
        [NotNull]
        public Task<ListInformation> GetListInformationAsync([NotNull] string listOrFolderUrl)
        {
            Guard.IsNotNullOrWhiteSpace(listOrFolderUrl, nameof(listOrFolderUrl));

            // The URL is reduced before the cache key is built, so the key comes from the reduced
            // URL rather than the raw folder URL the caller passed.
            listOrFolderUrl = _contextUrlReducer.ReduceListContextUrl(listOrFolderUrl);

            var shortKey = UrlNormalization.NormalizeRelativeUrlForKeyUsage(listOrFolderUrl);

            // On a cache miss, the context lookup runs first because its WebFullUrl is the base
            // for the REST call. The uncached request then uses the reduced URL as the list path.
            return _listInformationCache.GetOrAddAsync(shortKey, async ce =>
                                                                 {
                                                                     ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                                                                     var contextInfo = await _contextInformationProvider.GetContextInformationAsync(listOrFolderUrl).ConfigureAwait(false);
                                                                     var webUrl = contextInfo.WebFullUrl;
                                                                     var listInformation = await GetListInformationUncachedAsync(webUrl, listOrFolderUrl).ConfigureAwait(false);

                                                                     if(listInformation != null)
                                                                     {
                                                                         // Feeds the site, web and list URLs back to the
                                                                         // reducer. A null result is not registered, but it
                                                                         // is still returned and cached.
                                                                         _contextUrlReducer.RegisterContextInfo(ContextSiteAndWebAndListUrlInformation.Create(contextInfo, listInformation));
                                                                     }

                                                                     return listInformation;
                                                                 });
        }

        /// <summary>
        /// Unlike the one-argument overload, this one skips the reducer and the context lookup. It
        /// trusts the given webUrl and trims folders with TryStripFoldersFromListUrl, and it has no
        /// null or whitespace guard.
        /// </summary>
        [NotNull]
        public Task<ListInformation> GetListInformationAsync(string webUrl, string listUrlOrFolder)
        {
            listUrlOrFolder = TryStripFoldersFromListUrl(webUrl, listUrlOrFolder);

            var shortKey = UrlNormalization.NormalizeRelativeUrlForKeyUsage(listUrlOrFolder);

            return _listInformationCache.GetOrAddAsync(shortKey,
                                                       ce =>
                                                       {
                                                           ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                                                           return GetListInformationUncachedAsync(webUrl, listUrlOrFolder);
                                                       });
        }

        /// <summary>
        /// Keeps only the list part of a URL below the web. Both URLs get a trailing slash first,
        /// then the path is split into segments relative to the web. For segments [Lists, Tasks,
        /// Sub] the result is the web URL combined with Lists/Tasks. For [Shared Documents, Folder]
        /// it is the web URL combined with Shared Documents.
        /// </summary>
        internal static string TryStripFoldersFromListUrl(string webUrl, string listOrFolderUrl)
        {
            webUrl = webUrl.EnsureEndsWithSlash();
            listOrFolderUrl = listOrFolderUrl.EnsureEndsWithSlash();

            var webCytefenUrl = new CytefenUrl(webUrl);

            var subUrl = new CytefenUrl(listOrFolderUrl).GetUrlRelativeTo(webCytefenUrl).GetFoldersAndFile();

            if(subUrl != null && subUrl.Count > 0)
            {
                // "lists" is matched case-insensitively. It only takes a second segment when one
                // exists; a lone "Lists" segment falls through to the one-segment case.
                if(String.Equals("lists", subUrl[0], StringComparison.InvariantCultureIgnoreCase) && subUrl.Count > 1)
                {
                    return UrlTools.CombineUrls(webCytefenUrl, subUrl[0], subUrl[1]);
                }

                return UrlTools.CombineUrls(webCytefenUrl, subUrl[0]);
            }

            // With no segments below the web, the input comes back with the trailing slash added
            // above, not unchanged.
            return listOrFolderUrl;
        }

        [Pure]
        [NotNull]
        public async Task<ListInformation> GetListInformationUncachedAsync(string webUrl, string listUrl)
        {
            if(listUrl == null) throw new ArgumentNullException(nameof(listUrl));

            //Say listUrl = /pages/ - We need the GetList expression to match the exact list name, so remove any ending slash that is not at the root level
            if(listUrl.Length > 1)
            {
                listUrl = listUrl.TrimEnd('/');
            }

            // We need to know if listUrl is a full url or a relative url. We also want to use a relative url later when
            // we are using the listUrl in the rest url.
            var listUrlCytefenUrl = new CytefenUrl(listUrl);
            var relativeListUrlForUseInUrlParam = listUrlCytefenUrl.GetHostRelativeUrl();

            using(var client = await _contextProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false))
            {
                // A relative webUrl yields null here, so capabilities are then requested without a
                // specific absolute URL.
                var urlForAbsoluteRequest = Uri.IsWellFormedUriString(webUrl, UriKind.Absolute) ? webUrl : null;
                var capabilities = await _contextProvider.GetCapabilitiesAsync(urlForAbsoluteRequest).ConfigureAwait(false);

                String uri;

                // Both branches build the same getList request with the list path passed as the
                // quoted @l alias and RootFolder expanded. They differ only in how the path is
                // encoded.
                if(capabilities.SupportsResourcePaths)
                {
                    // The three encodings run in this fixed order: resource path characters, then
                    // the REST string parameter value, then URI escaping. Each step works on the
                    // output of the one before.
                    relativeListUrlForUseInUrlParam = (CytefenUrl)RestfulUrlTools.EncodeCharactersForResourcePath((string)relativeListUrlForUseInUrlParam);
                    relativeListUrlForUseInUrlParam = (CytefenUrl)RestfulUrlTools.EncodeValueForRestStringParameter((string)relativeListUrlForUseInUrlParam);
                    relativeListUrlForUseInUrlParam = (CytefenUrl)Uri.EscapeUriString((string)relativeListUrlForUseInUrlParam);

                    uri = UrlTools.CombineUrls(webUrl, $"_api/web/getList(@l)?$expand=RootFolder&@l='{relativeListUrlForUseInUrlParam}'");
                }
                else
                {
                    relativeListUrlForUseInUrlParam = (CytefenUrl)RestfulUrlTools.EncodeValueForRestStringParameter((string)relativeListUrlForUseInUrlParam);

                    uri = UrlTools.CombineUrls(webUrl, $"_api/web/getList(@l)?$expand=RootFolder&@l='{relativeListUrlForUseInUrlParam}'");
                }

                try
                {
                    var xElement = await client.GetXElementAsync(uri).ConfigureAwait(false);
                    var listInformation = ListInformation.RestXmlFactory.CreateListInformation(xElement);
                    return listInformation;
                }
                catch(HttpRequestExceptionWithCode ex)
                {
                    // A 404 from getList becomes SharePointListNotFoundException carrying the
                    // trimmed listUrl and the original exception.
                    if(ex.StatusCode == 404)
                    {
                        throw new SharePointListNotFoundException(listUrl, ex);
                    }
                    // Any other status code is rethrown with its original stack.
                    throw;
                }
            }
        }

        [Pure]
        [NotNull]
        public Task<ListInformation> GetListInformationAsync(string webUrl, Guid listId)
        {
            // Cache hits skip the HTTP call for 24 hours. Failures are not turned into
            // SharePointListNotFoundException on this path.
            return _listInformationByIdCache.GetOrAddAsync(listId, ce =>
                                                                   {
                                                                       ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                                                                       return GetListInformationUncachedAsync(webUrl, listId);
                                                                   });
        }

        [Pure]
        [NotNull]
        public async Task<ListInformation> GetListInformationUncachedAsync(string webUrl, Guid listId)
        {
            using(var client = await _contextProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false))
            {
                // Format D writes the id as 8-4-4-4-12 hyphenated hex without braces, inside
                // guid'...' as the lists() key. RootFolder is expanded as in the path lookup.
                var uri = UrlTools.CombineUrls(webUrl, $"_api/web/lists(guid'{listId:D}')?$expand=RootFolder");

                var xElement = await client.GetXElementAsync(uri).ConfigureAwait(false);
                var listInformation = ListInformation.RestXmlFactory.CreateListInformation(xElement);
                return listInformation;
            }
        }
    }
}
