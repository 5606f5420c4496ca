/*
 * Wraps the SharePoint REST folder endpoints for one HTTP client provider. It reads a folder, its
 * subfolders, its parent or its list item, and it creates, recycles, deletes and renames folders.
 * Each public operation that takes only a folder URL first resolves the containing web through the
 * shared context provider, then calls the overload that takes the web URL. Every request checks
 * the web's capabilities and picks between the resource-path endpoints and the older
 * server-relative-URL endpoints, encoding the folder URL differently for each. Folder lookups are
 * cached per instance, and instances are cached per client provider by the static factory.
 */
using System.Xml.Linq;
using CommunityToolkit.Diagnostics;
using Cytefen.Restful.Shenanigans.Information.ErrorHandling;
using JetBrains.Annotations;
using Cytefen.UrlUtilities;
using Cytefen.Migrator.SharePoint.Common.Tools;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.HttpClients.Exceptions;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.Capabilities;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.Item;
using Cytefen.Restful.Shenanigans.Information.Item.Objects;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using Cytefen.SharePoint.Abstractions.Model.FileSystem;
using Cytefen.Xml.Tools.ExtensionMethods;
using FileInformation = Cytefen.Restful.Shenanigans.Information.File.FileInformation;

namespace Cytefen.Restful.Shenanigans.Information.Folder
{
    /// <summary>
    /// One instance is tied to a single client provider. Its folder cache is per instance, so only
    /// callers that share an instance through the static factory also share cached folder lookups.
    /// </summary>
    [PublicAPI]
    public class FolderOperationProvider
    {
        /// <summary>
        /// This provider supplies both the authenticated HTTP clients and the capability check that
        /// every request builder uses to choose an endpoint style.
        /// </summary>
        [NotNull] private readonly CytefenHttpClientProvider _contextProvider;
        [NotNull] private readonly ContextInformationProvider _contextInformationProvider;
        [NotNull] private readonly ItemOperationProvider _itemOperationProvider;
        [NotNull] private readonly FolderEnsurer _folderEnsurer;

        /// <summary>
        /// Holds folder lookups keyed by the normalized folder URL. Each entry expires after
        /// CacheTimeToLive. Nothing in this class removes entries, including after a rename,
        /// recycle or delete.
        /// </summary>
        [NotNull] private readonly IAppCache _folderInformationCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        /// <summary>
        /// Static, so it is shared across all instances. It maps each client provider instance to
        /// the one FolderOperationProvider built for it.
        /// </summary>
        [NotNull] private static readonly IAppCache PerAzureContextProviderListInformationCache = CachingHelpers.CreateIsolatedMemoryAppCache();
        /// <summary>
        /// Used both for the per-provider instance cache and for each folder entry. After 24 hours
        /// a new instance with an empty folder cache replaces the old one.
        /// </summary>
        private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24);

        [NotNull]
        public static FolderOperationProvider GetOrCreateFolderInformationProviderForAzureContextProvider(CytefenHttpClientProvider contextProvider)
        {
            if (contextProvider == null) throw new ArgumentNullException(nameof(contextProvider));
            // Returns the cached instance for this client provider, or builds one. The
            // null-coalescing throw turns a null from the cache into an InvalidOperationException
            // rather than returning null to callers.
            return PerAzureContextProviderListInformationCache.GetOrAdd(
                contextProvider,
                ce =>
                {
                    ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                    return new FolderOperationProvider(contextProvider);
                }) ?? throw new InvalidOperationException();
        }

        public FolderOperationProvider(CytefenHttpClientProvider contextProvider)
        {
            // The null check happens before the per-provider lookups below, because those lookups
            // are keyed by this same instance.
            _contextProvider = contextProvider ?? throw new ArgumentNullException(nameof(contextProvider));
            // The context and item providers come from their own per-provider caches, so they are
            // shared with other users of the same client provider. The folder ensurer is built
            // fresh for each instance.
            _contextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(contextProvider);
            _itemOperationProvider = ItemOperationProvider.GetOrCreateItemInformationProvidersForAzureContextProvider(contextProvider);
            _folderEnsurer = new FolderEnsurer(contextProvider);
        }

        #region GetFolderInformationAsync

        [NotNull]
        [ItemCanBeNull]
        public Task<FolderInformation> GetFolderInformationAsync(string folderUrl)
        {
            // Only this overload guards against blank input. The two-argument overload passes
            // folderUrl straight to normalization.
            Guard.IsNotNullOrWhiteSpace(folderUrl, nameof(folderUrl));
            // ReSharper disable once AssignNullToNotNullAttribute
            var normalizedUrl = UrlNormalization.NormalizeRelativeUrlForKeyUsage(folderUrl);
            // The cache key is the normalized URL, but the uncached call receives the caller's raw
            // URL. Two spellings that normalize alike share one entry, and the first caller's
            // spelling is the one that gets resolved.
            return _folderInformationCache.GetOrAddAsync(
                normalizedUrl,
                ce =>
                {
                    ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                    return GetFolderInformationUncachedAsync(folderUrl);
                });
        }

        [NotNull]
        [ItemCanBeNull]
        public Task<FolderInformation> GetFolderInformationAsync(string webUrl, string folderUrl)
        {
            // The key ignores webUrl, so this overload and the single-argument one share entries
            // for the same folder, whichever web URL was passed.
            var normalizedUrl = UrlNormalization.NormalizeRelativeUrlForKeyUsage(folderUrl);
            return _folderInformationCache.GetOrAddAsync(
                normalizedUrl,
                ce =>
                {
                    ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                    return GetFolderInformationUncachedAsync(webUrl, folderUrl);
                });
        }

        [NotNull]
        [ItemCanBeNull]
        public async Task<FolderInformation> GetFolderInformationUncachedAsync(
            [NotNull] string folderUrl)
        {
            // Costs one extra context lookup to find the containing web before the REST call.
            Guard.IsNotNullOrWhiteSpace(folderUrl, nameof(folderUrl));
            // ReSharper disable once AssignNullToNotNullAttribute
            var contextInformation = await _contextInformationProvider.GetContextInformationAsync(folderUrl).ConfigureAwait(false);
            return await GetFolderInformationUncachedAsync(contextInformation.WebFullUrl, folderUrl).ConfigureAwait(false);
        }

        [NotNull]
        [ItemCanBeNull]
        public async Task<FolderInformation> GetFolderInformationUncachedAsync(
            string webUrl,
            string folderUrl)
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            if (webUrl == null) throw new ArgumentNullException(nameof(webUrl));
            if (folderUrl == null) throw new ArgumentNullException(nameof(folderUrl));
            // Trailing slashes are removed so that "/sites/a/Docs/" and "/sites/a/Docs" build the
            // same request.
            folderUrl = folderUrl.TrimEnd('/');
            // The client is disposed when the block ends, which also covers returns and exceptions
            // from inside the try.
            using (var client = await _contextProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false))
            {
                // from https://docs.microsoft.com/en-us/previous-versions/office/sharepoint-server/gg502597(v%3doffice.15)#get-a-folder-by-url
                // Also GetFolderByServerRelativeUrl(), which accepts a URL-encoded server-relative path.
                string restUrl;
                // Capabilities come from the client provider, not from the web being queried, so
                // every web reached through one provider takes the same branch.
                var capability = await _contextProvider.GetCapabilitiesAsync().ConfigureAwait(false);
                if (capability.SupportsResourcePaths)
                {
                    // Resource-path endpoints take a decoded URL, so characters are first encoded
                    // for the resource path and then escaped for use inside the quoted @u alias.
                    folderUrl = RestfulUrlTools.EncodeCharactersForResourcePath(folderUrl);
                    folderUrl = RestfulUrlTools.EncodeValueForRestStringParameter(folderUrl);
                    restUrl = UrlTools.CombineUrls(webUrl, $"_api/web/GetFolderByServerRelativePath(decodedUrl=@u)?@u='{folderUrl}'");
                }
                else
                {
                    // The older endpoint gets only the string-parameter encoding, so the URL must
                    // already be in the escaped form that endpoint expects.
                    folderUrl = RestfulUrlTools.EncodeValueForRestStringParameter(folderUrl);
                    restUrl = UrlTools.CombineUrls(webUrl, $"_api/web/GetFolderByServerRelativeUrl(@u)?@u='{folderUrl}'");
                }

                // Actual operation
                try
                {
                    // The folder URL goes in the @u query alias rather than the path segment, so
                    // the value only needs to be valid inside single quotes.
                    var elementInformations = await client.GetXElementAsync(restUrl).ConfigureAwait(false);

                    return FolderInformation.RestXmlFactory.Create(elementInformations);
                }
                catch (HttpRequestExceptionWithCode httpRequestExceptionWithCode)
                {
                    // A missing folder returns null instead of throwing. A 500 counts as missing
                    // only with this exact HResult; every other status or HResult is rethrown
                    // unchanged.
                    if (httpRequestExceptionWithCode.StatusCode == 404 || (httpRequestExceptionWithCode.StatusCode == 500 && httpRequestExceptionWithCode.HResult == -2146233088))
                        return null;
                    throw;
                }
            }
        }

        #endregion GetFolderInformationAsync

        #region GetSubFolderInformationsUncachedAsync
        
        /// <summary>
        /// Gets the list of folders contained in a folder - does not return files.
        /// </summary>
        /// <param name="folderUrl">A server relative or absolute Url of a folder (starts with '/' or 'http'), escaped once</param>
        /// <returns>A list of folders - the folders contained in the folder</returns>
        [Pure]
        [NotNull]
        [ItemNotNull]
        public async Task<IReadOnlyList<FolderInformation>> GetSubFolderInformationsUncachedAsync(
            [NotNull] string folderUrl)
        {
            // Resolves the web from the folder URL, then delegates. Blank input fails here before
            // any network call.
            Guard.IsNotNullOrWhiteSpace(folderUrl, nameof(folderUrl));
            // ReSharper disable once AssignNullToNotNullAttribute
            var contextInformation = await _contextInformationProvider.GetContextInformationAsync(folderUrl).ConfigureAwait(false);
            return await GetSubFolderInformationsUncachedAsync(contextInformation.WebFullUrl, folderUrl).ConfigureAwait(false);
        }

        [Pure]
        [NotNull]
        [ItemNotNull]
        public async Task<IReadOnlyList<FolderInformation>> GetSubFolderInformationsUncachedAsync(
            [NotNull] string webUrl,
            [NotNull] string folderUrl)
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            if (webUrl == null) throw new ArgumentNullException(nameof(webUrl));
            if (folderUrl == null) throw new ArgumentNullException(nameof(folderUrl));
            folderUrl = folderUrl.TrimEnd('/');
            using (var client = await _contextProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false))
            {
                // from https://docs.microsoft.com/en-us/previous-versions/office/sharepoint-server/gg502597(v%3doffice.15)#get-a-folder-by-url
                // Also GetFolderByServerRelativeUrl(), which accepts a URL-encoded server-relative path.

                string restUrl;
                var webCapabilities = await _contextProvider.GetCapabilitiesAsync().ConfigureAwait(false);
                if (webCapabilities.SupportsResourcePaths)
                {
                    folderUrl = RestfulUrlTools.EncodeCharactersForResourcePath(folderUrl);
                    folderUrl = RestfulUrlTools.EncodeValueForRestStringParameter(folderUrl);
                    // Appending /Folders returns the child folder collection. Files are not part
                    // of the response.
                    restUrl = UrlTools.CombineUrls(webUrl, $"_api/web/GetFolderByServerRelativePath(decodedUrl=@u)/Folders?@u='{folderUrl}'");
                }
                else
                {
                    folderUrl = RestfulUrlTools.EncodeValueForRestStringParameter(folderUrl);
                    restUrl = UrlTools.CombineUrls(webUrl, $"_api/web/GetFolderByServerRelativeUrl(@u)/Folders?@u='{folderUrl}'");
                }

                // Actual operation
                try
                {
                    // The response is a feed whose entry elements each describe one child folder.
                    var elementInformations = await client.GetXElementAsync(restUrl).ConfigureAwait(false);

                    // The list is built eagerly, so parse errors surface here inside the try. A
                    // folder with no children yields an empty list.
                    return elementInformations.Elements(FolderInformation.RestXmlFactory.XmlNames.Entry)
                        .Select(FolderInformation.RestXmlFactory.Create)
                        .ToList();
                }
                catch (HttpRequestExceptionWithCode httpRequestExceptionWithCode)
                {
                    // The SharePoint error code is read from the response before the status check,
                    // so the list view threshold error is raised even when the status would
                    // otherwise map to an empty result.
                    var sharePointCodeAndMessage = httpRequestExceptionWithCode.GetSharePointResponseAndCode();
                    // List view threshold exceeded
                    if (sharePointCodeAndMessage.Code == SharePointExceptionCodes.Throttling)
                        throw new ExceedsListDisplayThresholdException(sharePointCodeAndMessage);

                    // A missing folder gives an empty list rather than null, matching the non-null
                    // item contract of the return type.
                    if (httpRequestExceptionWithCode.StatusCode == 404 || (httpRequestExceptionWithCode.StatusCode == 500 && httpRequestExceptionWithCode.HResult == -2146233088))
                        return Array.Empty<FolderInformation>();
                    throw;
                }
            }
        }

        #endregion GetSubFolderInformationsUncachedAsync

        #region GetParentFolderInformationUncachedAsync

        [Pure]
        [NotNull]
        public async Task<FolderInformation> GetParentFolderInformationUncachedAsync(
            [NotNull] string folderUrl)
        {
            Guard.IsNotNullOrWhiteSpace(folderUrl, nameof(folderUrl));
            // For a root URL this returns null before any web lookup, because a root has no parent
            // to request.
            if (UrlTools.IsRootUrl(folderUrl)) return null;

            var contextInformation = await _contextInformationProvider.GetContextInformationAsync(folderUrl).ConfigureAwait(false);
            return await GetParentFolderInformationUncachedAsync(contextInformation.WebFullUrl, folderUrl).ConfigureAwait(false);
        }

        [Pure]
        [NotNull]
        public async Task<FolderInformation> GetParentFolderInformationUncachedAsync(
            [NotNull] string webUrl,
            [NotNull] string folderUrl)
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            if (webUrl == null) throw new ArgumentNullException(nameof(webUrl));
            if (folderUrl == null) throw new ArgumentNullException(nameof(folderUrl));
            folderUrl = folderUrl.TrimEnd('/'); // Note, must only work on folders, never files
            // Checked again after trimming, because this overload can be called directly and "/"
            // trims to an empty string.
            if (UrlTools.IsRootUrl(folderUrl)) return null;
            using (var client = await _contextProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false))
            {
                // See https://docs.microsoft.com/en-us/previous-versions/office/sharepoint-server/gg502597(v%3doffice.15)#get-a-file-by-using-an-absolute-url
                // and https://docs.microsoft.com/en-us/previous-versions/office/sharepoint-server/gg502597(v%3doffice.15)#get-a-file-by-url
                string restUrl;
                var webCapabilities = await _contextProvider.GetCapabilitiesAsync().ConfigureAwait(false);
                if (webCapabilities.SupportsResourcePaths)
                {
                    folderUrl = RestfulUrlTools.EncodeCharactersForResourcePath(folderUrl);
                    folderUrl = RestfulUrlTools.EncodeValueForRestStringParameter(folderUrl);
                    // Asks the server for the ParentFolder of the given folder. A file URL here
                    // would resolve differently, hence the folder-only note above.
                    restUrl = UrlTools.CombineUrls(webUrl, $"_api/web/GetFolderByServerRelativePath(decodedUrl=@u)/ParentFolder?@u='{folderUrl}'");
                }
                else
                {
                    folderUrl = RestfulUrlTools.EncodeValueForRestStringParameter(folderUrl);
                    restUrl = UrlTools.CombineUrls(webUrl, $"_api/web/GetFolderByServerRelativeUrl(@u)/ParentFolder?@u='{folderUrl}'");
                }

                // Actual operation
                try
                {
                    var elementInformations = await client.GetXElementAsync(restUrl).ConfigureAwait(false);

                    return FolderInformation.RestXmlFactory.Create(elementInformations);
                }
                catch (HttpRequestExceptionWithCode httpRequestExceptionWithCode)
                {
                    // A 404, or a 500 with this HResult, returns null just like the root case, so
                    // callers cannot tell "no parent" from "not found".
                    if (httpRequestExceptionWithCode.StatusCode == 404 || (httpRequestExceptionWithCode.StatusCode == 500 && httpRequestExceptionWithCode.HResult == -2146233088))
                        return null;
                    throw;
                }
            }
        }

        #endregion GetParentFolderInformationUncachedAsync

        #region GetFolderAndItemInformationAsync

        [NotNull]
        public async Task<(FolderInformation FolderInformation, ItemInformationWithMetadata ItemInformation)> GetFolderAndItemInformationAsync(
            string folderUrl,
            ILogger logger = null)
        {
            // The web is resolved first so that the two-argument overload can open a client for
            // it. A null folderUrl reaches the context provider before any null check.
            var webInformation = await _contextInformationProvider.GetContextInformationAsync(folderUrl).ConfigureAwait(false);
            var webUrl = webInformation.WebFullUrl;
            return await GetFolderAndItemInformationAsync(webUrl, folderUrl, logger).ConfigureAwait(false);
        }

        [NotNull]
        public async Task<(FolderInformation FolderInformation, ItemInformationWithMetadata ItemInformation)> GetFolderAndItemInformationAsync(
            string webUrl,
            string folderUrl,
            ILogger logger = null)
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            if (webUrl == null) throw new ArgumentNullException(nameof(webUrl));
            if (folderUrl == null) throw new ArgumentNullException(nameof(folderUrl));
            // Trimmed before encoding, as in the other readers, so that both endpoint styles
            // receive the same path.
            folderUrl = folderUrl.TrimEnd('/');
            using (var client = await _contextProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false))
            {
                // Capabilities
                string restUrl;
                var capabilities = await _contextProvider.GetCapabilitiesAsync().ConfigureAwait(false);
                if (capabilities.SupportsResourcePaths)
                {
                    folderUrl = RestfulUrlTools.EncodeCharactersForResourcePath(folderUrl);
                    folderUrl = RestfulUrlTools.EncodeValueForRestStringParameter(folderUrl);
                    // $expand=ListItemAllFields inlines the folder's list item in the same
                    // response, so one round trip yields both the folder and its item fields.
                    restUrl = UrlTools.CombineUrls(webUrl, $"_api/web/GetFolderByServerRelativePath(decodedUrl=@u)?@u='{folderUrl}'&$expand=ListItemAllFields");
                }
                else
                {
                    folderUrl = RestfulUrlTools.EncodeValueForRestStringParameter(folderUrl);
                    restUrl = UrlTools.CombineUrls(webUrl, $"_api/web/GetFolderByServerRelativeUrl(@u)?@u='{folderUrl}'&$expand=ListItemAllFields");
                }

                // Actual operation
                try
                {
                    var elementInformations = await client.GetXElementAsync(restUrl).ConfigureAwait(false);
                    var folderInformation = FolderInformation.RestXmlFactory.Create(elementInformations);
                    // The item entry sits inside the link element titled ListItemAllFields, under
                    // its inline element. If any step is absent, the null-conditional chain passes
                    // null to the item factory.
                    var itemInformation = ItemInformationWithMetadata.RestXmlFactory.Create(
                        elementInformations.Elements(FileInformation.RestXmlFactory.XmlNames.Link).FirstOrDefault(
                            // We get the tree structure we're interested in as represented in inlined content
                            lnk => lnk.GetAttributeValueAsString("title") == "ListItemAllFields")?.Element(FileInformation.RestXmlFactory.XmlNames.Inline)
                            ?.Element(FileInformation.RestXmlFactory.XmlNames.Entry));
                    return (folderInformation, itemInformation);
                }
                catch (HttpRequestExceptionWithCode httpRequestExceptionWithCode)
                {
                    // Not found returns a pair of nulls, so callers must check the folder element
                    // before using the item.
                    if (httpRequestExceptionWithCode.StatusCode == 404 || (httpRequestExceptionWithCode.StatusCode == 500 && httpRequestExceptionWithCode.HResult == -2146233088))
                        return (null, null);
                    throw;
                }
            }
        }

        #endregion GetFolderAndItemInformationAsync

        #region EnsureFolderPath

        /// <summary>
        /// All path creation is delegated to the folder ensurer. This class adds no caching or
        /// error mapping around it.
        /// </summary>
        [NotNull]
        public Task<IFolder> EnsureFolderPath(string webUrl, string folderUrl, ILogger logger = null)
        {
            return _folderEnsurer.EnsureFolderAsync(webUrl, folderUrl, logger);
        }

        /// <summary>
        /// Resolves the web from the folder URL, then uses the overload that takes the web URL.
        /// </summary>
        [NotNull]
        public async Task<IFolder> EnsureFolderPath(string folderUrl, ILogger logger = null)
        {
            var webInformation = await _contextInformationProvider.GetContextInformationAsync(folderUrl).ConfigureAwait(false);
            return await EnsureFolderPath(webInformation.WebFullUrl, folderUrl, logger).ConfigureAwait(false);
        }

        #endregion EnsureFolderPath

        #region CreateFolderAsync

        [NotNull]
        public async Task<(FolderInformation FolderInfo, ItemInformation ItemInformation, SetMetadataResult SetMetadataResult)> CreateFolderAsync(
            string folderUrl,
            IReadOnlyDictionary<string, object> metadata,
            ILogger logger = null)
        {
            // The logger is also passed to the context lookup, so web resolution failures are
            // reported through it.
            var contextInformation = await _contextInformationProvider.GetContextInformationAsync(folderUrl, logger).ConfigureAwait(false);
            return await CreateFolderAsync(contextInformation.WebFullUrl, folderUrl, metadata, logger).ConfigureAwait(false);
        }

        /// <inheritdoc cref="ItemOperationProvider.UpdateItemAsync(string,int,IReadOnlyDictionary{string,object},bool,ILogger)"/>
        [NotNull]
        public async Task<(FolderInformation FolderInfo, ItemInformation ItemInformation, SetMetadataResult SetMetadataResult)> CreateFolderAsync(
            string webUrl,
            string folderUrl,
            IReadOnlyDictionary<string, object> metadata,
            ILogger logger = null)
        {
            // The capability request starts before the client is acquired, so both run
            // concurrently. It is awaited only once the client is ready.
            var supportsServerRelativePathsTask = _contextProvider.GetCapabilitiesAsync();
            FolderInformation folderInfo;
            ItemInformationWithMetadata itemInformation;
            using (var client = await _contextProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false))
            {
                // The list item is always expanded here, because its Id is needed for the metadata
                // update that follows.
                if ((await supportsServerRelativePathsTask.ConfigureAwait(false)).SupportsResourcePaths)
                {
                    (folderInfo, itemInformation) = await AddUsingServerRelativePath(client, webUrl, folderUrl, true, logger).ConfigureAwait(false);
                }
                else
                {
                    (folderInfo, itemInformation) = await AddUsingServerRelativeUrl(client, webUrl, folderUrl, true, logger).ConfigureAwait(false);
                }
            }

            // Runs after the client has been disposed and as a separate call. If it throws, the
            // folder has already been created. It uses the item Id parsed from the inline entry.
            var setMetadataResult = await _itemOperationProvider.UpdateItemAsync(folderInfo.ServerRelativeUrl, itemInformation.Id, metadata).ConfigureAwait(false);

            return (folderInfo, itemInformation, setMetadataResult);
        }

        /// <param name="folderUrl">Unescaped URL or server relative URL to create</param>
        /// <param name="logger">Optional logger</param>
        /// <returns>Information about the created folder</returns>
        [NotNull]
        public async Task<FolderInformation> CreateFolderAsync(string folderUrl, ILogger logger = null)
        {
            // Resolves the web, then creates the folder without expanding its list item.
            var contextInformation = await _contextInformationProvider.GetContextInformationAsync(folderUrl, logger).ConfigureAwait(false);
            return await CreateFolderAsync(contextInformation.WebFullUrl, folderUrl, logger).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates a folder in the specified folder.
        /// </summary>
        /// <param name="webUrl">URL of the web</param>
        /// <param name="folderUrl">Unescaped URL or server relative URL to create</param>
        /// <param name="logger">Optional logger</param>
        /// <returns>Information about the created folder</returns>
        [NotNull]
        public async Task<FolderInformation> CreateFolderAsync(
            string webUrl,
            string folderUrl,
            ILogger logger = null)
        {
            // As in the metadata overload, the capability check and client acquisition overlap.
            var supportsServerRelativePathsTask = _contextProvider.GetCapabilitiesAsync();
            using (var client = await _contextProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false))
            {
                if ((await supportsServerRelativePathsTask.ConfigureAwait(false)).SupportsResourcePaths)
                {
                    // With expandListItem false the item part is always null, so only the folder
                    // information is returned.
                    var x = await AddUsingServerRelativePath(client, webUrl, folderUrl, false, logger).ConfigureAwait(false);
                    return x.FolderInfo;
                }
                else
                {
                    var x = await AddUsingServerRelativeUrl(client, webUrl, folderUrl, false, logger).ConfigureAwait(false);
                    return x.FolderInfo;
                }
            }
        }

        /// <summary>
        /// Creates a folder through the resource-path endpoint. The value is encoded as a
        /// decoded-URL parameter because AddUsingPath takes a decoded path.
        /// </summary>
        [NotNull]
        private async Task<(FolderInformation FolderInfo, ItemInformationWithMetadata ListItemInfo)> AddUsingServerRelativePath(
            [NotNull] CytefenHttpClient client,
            string webUrl,
            string folderUrl,
            bool expandListItem,
            ILogger logger)
        {
            try {
                folderUrl = RestfulUrlTools.EncodeValueForRestDecodedUrlParameter(folderUrl);
                // The path begins with a slash. Joining it with the web URL is left to
                // CombineUrls.
                var restUrl = UrlTools.CombineUrls(webUrl, $"/_api/web/Folders/AddUsingPath(decodedurl=@t)?@t='{folderUrl}'");
                // AddUsingPath already has a query (@t), so the expand option is appended with an
                // ampersand.
                if (expandListItem)
                    restUrl += "&$expand=ListItemAllFields";

                var request = new HttpRequestMessage(HttpMethod.Post, restUrl);

                // Adds the request digest for the web and a POST method-override header. The web's
                // context is looked up on every create.
                await EnsureRequestHeadersAsync(request, webUrl, logger).ConfigureAwait(false);
                var response = await client.SendAsync(request).ConfigureAwait(false);

                // The body of the POST response is parsed as the created folder, so no second
                // request is needed to read it.
                var content = await response.Content.ReadAsXElementAsync().ConfigureAwait(false);
                var folderInfo = FolderInformation.RestXmlFactory.Create(content);
                ItemInformationWithMetadata itemInfo = null;
                // The item is parsed only when it was requested. Otherwise the tuple carries null.
                if (expandListItem)
                    itemInfo = ItemInformationWithMetadata.RestXmlFactory.Create(
                        content.Elements(FileInformation.RestXmlFactory.XmlNames.Link).FirstOrDefault(
                            // We get the tree structure we're interested in as represented in inlined content
                            lnk => lnk.GetAttributeValueAsString("title") == "ListItemAllFields")?.Element(FileInformation.RestXmlFactory.XmlNames.Inline)?.Element(FileInformation.RestXmlFactory.XmlNames.Entry));
                return (folderInfo, itemInfo);
            }
            catch (HttpRequestExceptionWithCode e) when (e.StatusCode == 400 && e.HResult == -2146233088)
            {
                // A 400 with this HResult is reported as an existing folder. The exception
                // receives folderUrl after the encoding above.
                throw new FolderExistsException(folderUrl, null, e);
            }
            catch (HttpRequestExceptionWithCode e) when (e.Message.Contains("System.IO.PathTooLongException"))
            {
                // Path length errors are detected only by text in the exception message, not by a
                // status code.
                throw new FileOrFolderPathTooLongException(folderUrl, e.Message, e);
            }
        }

        /// <summary>
        /// Creates a folder by posting an SP.Folder body to the web's folders collection, for webs
        /// without resource-path support.
        /// </summary>
        [NotNull]
        private async Task<(FolderInformation FolderInfo, ItemInformationWithMetadata ListItemInfo)> AddUsingServerRelativeUrl(
            CytefenHttpClient client,
            string webUrl,
            string folderUrl,
            bool expandListItem,
            ILogger logger)
        {
            try {
                // The web URL is joined with a literal slash, unlike the CombineUrls calls
                // elsewhere, so the web URL is expected to have no trailing slash.
                var restUrl = $"{webUrl}/_api/web/folders";
                // Here the URL has no query yet, so the expand option starts with a question mark.
                if (expandListItem)
                    restUrl += "?$expand=ListItemAllFields";
                folderUrl = RestfulUrlTools.EncodeValueForRestStringParameter(folderUrl);
                // Doubled braces in the interpolated string emit literal braces. The encoded URL
                // is placed inside single quotes in the body.
                var d = $"{{ '__metadata': {{ 'type': 'SP.Folder' }}, 'ServerRelativeUrl': '{folderUrl}'}}";
                // The body is sent as UTF-8 string content. No content type is set explicitly
                // here.
                var request = new HttpRequestMessage(HttpMethod.Post, restUrl) {Content = new StringContent(d, Encoding.UTF8)};

                await EnsureRequestHeadersAsync(request, webUrl, logger).ConfigureAwait(false);
                var response = await client.SendAsync(request).ConfigureAwait(false);
                // As in the path variant, the created folder is read from the POST response
                // itself.
                var content = await response.Content.ReadAsXElementAsync().ConfigureAwait(false);
                var folderInfo = FolderInformation.RestXmlFactory.Create(content);
                ItemInformationWithMetadata itemInfo = null;
                if (expandListItem)
                    itemInfo = ItemInformationWithMetadata.RestXmlFactory.Create(
                        content.Elements(FileInformation.RestXmlFactory.XmlNames.Link).FirstOrDefault(
                            // We get the tree structure we're interested in as represented in inlined content
                            lnk => lnk.GetAttributeValueAsString("title") == "ListItemAllFields")?.Element(FileInformation.RestXmlFactory.XmlNames.Inline)?.Element(FileInformation.RestXmlFactory.XmlNames.Entry));
                return (folderInfo, itemInfo);
            }
            catch (HttpRequestExceptionWithCode e) when (e.StatusCode == 400 && e.HResult == -2146233088)
            {
                // Same mapping as the path variant: a 400 with this HResult becomes a
                // FolderExistsException with the encoded URL.
                throw new FolderExistsException(folderUrl, null, e);
            }
            catch (HttpRequestExceptionWithCode e) when (e.Message.Contains("System.IO.PathTooLongException"))
            {
                throw new FileOrFolderPathTooLongException(folderUrl, e.Message, e);
            }
        }

        #endregion CreateFolderAsync

        #region RecycleFolderAsync

        /// <param name="folderInformation">Folder to recycle - must provide a valid ServerRelativeUrl property</param>
        /// <param name="logger">Optional logger</param>
        [NotNull]
        public Task RecycleFolderAsync([NotNull] IFolder folderInformation, ILogger logger = null)
        {
            // Only ServerRelativeUrl is read from the folder object.
            Guard.IsNotNull(folderInformation, nameof(folderInformation));
            return RecycleFolderAsync(folderInformation.ServerRelativeUrl, logger);
        }

        /// <param name="unescapedFolderUrl">Server relative folder URL to recycle</param>
        /// <param name="logger">Optional logger</param>
        [NotNull]
        public async Task RecycleFolderAsync([NotNull] string unescapedFolderUrl, ILogger logger = null)
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            Guard.IsNotNullOrWhiteSpace(unescapedFolderUrl, nameof(unescapedFolderUrl));

            // The input may be absolute or server relative. Both are reduced to a host-relative
            // URL without a query string below.
            var decodedUrl = new CytefenUrl(unescapedFolderUrl);
            var relativeFileCytefenUrl = decodedUrl.GetHostRelativeUrl().GetUrlWithoutQueryString();
            // The web context is resolved from this trimmed URL, while the recycle request itself
            // targets the full host-relative URL.
            var relativeFolderUrl = UrlTools.TrimFileFromUrl((string) relativeFileCytefenUrl);
            var contextInformation = await _contextInformationProvider.GetContextInformationAsync(relativeFolderUrl, logger).ConfigureAwait(false);
            var webUrl = contextInformation.WebFullUrl;

            string restUrl;
            // Capabilities are read only after the context lookup, so the two calls are not run
            // concurrently.
            var capability = await _contextProvider.GetCapabilitiesAsync().ConfigureAwait(false);
            if (capability.SupportsResourcePaths)
            {
                // The resource-path branch applies resource-path encoding and then
                // string-parameter encoding, matching the folder readers.
                var msg = relativeFileCytefenUrl.ToString();
                msg = RestfulUrlTools.EncodeCharactersForResourcePath(msg);
                msg = RestfulUrlTools.EncodeValueForRestStringParameter(msg);
                restUrl = UrlTools.CombineUrls(webUrl, $"_api/web/GetFolderByServerRelativePath(decodedUrl=@u)/recycle()?@u='{msg}'");
            }
            else
            {
                var msg = relativeFileCytefenUrl.ToString();
                // The older endpoint gets URI escaping before the string-parameter escaping,
                // because it expects an escaped server-relative URL.
                msg = Uri.EscapeUriString(msg);
                msg = RestfulUrlTools.EncodeValueForRestStringParameter(msg);
                restUrl = UrlTools.CombineUrls(webUrl, $"_api/web/GetFolderByServerRelativeUrl(@u)/recycle()?@u='{msg}'");
            }

            // Unlike the create path, the headers are set here from the context already fetched,
            // not through EnsureRequestHeadersAsync.
            var request = new HttpRequestMessage(HttpMethod.Post, restUrl);

            // The request digest comes from the context of the folder's web and is required for
            // the recycle.
            request.Headers.Add("X-RequestDigest", contextInformation.FormDigestValue);
            // The method override header repeats POST so that it matches the HTTP method.
            request.Headers.Add("X-HTTP-Method", "POST");
            using (var client = await _contextProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false))
            {
                try
                {
                    // The response is disposed at once. Success is signalled only by SendAsync not
                    // throwing.
                    using (await client.SendAsync(request).ConfigureAwait(false))
                    {
                    }
                }
                catch (HttpRequestExceptionWithCode httpRequestExceptionWithCode)
                {
                    // A 404 becomes a FolderNotFoundException with the host-relative URL and the
                    // response body. Other failures are rethrown.
                    if (httpRequestExceptionWithCode.StatusCode == 404)
                        throw new FolderNotFoundException((string) relativeFileCytefenUrl, httpRequestExceptionWithCode.ResponseBody, httpRequestExceptionWithCode);

                    throw;
                }
            }
        }

        #endregion RecycleFolderAsync

        #region DeleteFolderAsync

        /// <param name="folderInformation">Folder to delete - must provide a valid ServerRelativeUrl property</param>
        /// <param name="logger">Optional logger</param>
        [NotNull]
        public Task DeleteFolderAsync([NotNull] IFolder folderInformation, ILogger logger = null)
        {
            // Only ServerRelativeUrl is read from the folder object.
            Guard.IsNotNull(folderInformation, nameof(folderInformation));
            return DeleteFolderAsync(folderInformation.ServerRelativeUrl, logger);
        }

        /// <param name="unescapedFolderUrl">Server relative folder URL to delete</param>
        /// <param name="logger">Optional logger</param>
        [NotNull]
        public async Task DeleteFolderAsync([NotNull] string unescapedFolderUrl, ILogger logger = null)
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            Guard.IsNotNullOrWhiteSpace(unescapedFolderUrl, nameof(unescapedFolderUrl));
            var decodedUrl = new CytefenUrl(unescapedFolderUrl);
            var relativeFolderUrl = decodedUrl.GetHostRelativeUrl().GetUrlWithoutQueryString();

            // Here the context is resolved from the folder URL itself, with no trimming as in
            // recycle.
            var contextInformation = await _contextInformationProvider.GetContextInformationAsync((string) relativeFolderUrl, logger).ConfigureAwait(false);
            var webUrl = contextInformation.WebFullUrl;
            string restUrl;
            var capability = await _contextProvider.GetCapabilitiesAsync().ConfigureAwait(false);
            if (capability.SupportsResourcePaths)
            {
                // Resource-path deletes use the decoded-URL encoding in one step, unlike recycle,
                // which chains two encoders.
                var msg = RestfulUrlTools.EncodeValueForRestDecodedUrlParameter((string) relativeFolderUrl);
                restUrl = UrlTools.CombineUrls(webUrl, $"_api/web/GetFolderByServerRelativePath(decodedUrl=@u)?@u='{msg}'");
            }
            else
            {
                // The older endpoint gets URI escaping first, then string-parameter escaping for
                // the quoted alias.
                var msg = relativeFolderUrl.ToString();
                msg = Uri.EscapeUriString(msg);
                msg = RestfulUrlTools.EncodeValueForRestStringParameter(msg);
                restUrl = UrlTools.CombineUrls(webUrl, $"_api/web/GetFolderByServerRelativeUrl(@u)?@u='{msg}'");
            }

            // The request already uses the DELETE verb. The override header below repeats it.
            var request = new HttpRequestMessage(HttpMethod.Delete, restUrl);

            // The digest comes from the context of the folder's web, fetched above.
            request.Headers.Add("X-RequestDigest", contextInformation.FormDigestValue);
            request.Headers.Add("X-HTTP-Method", "DELETE");
            using (var client = await _contextProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false))
            {
                try
                {
                    using (await client.SendAsync(request).ConfigureAwait(false))
                    {
                    }
                }
                catch (HttpRequestExceptionWithCode httpRequestExceptionWithCode)
                {
                    // A missing folder is reported as a FileNotFoundException carrying the folder
                    // URL and the response body.
                    if (httpRequestExceptionWithCode.StatusCode == 404)
                        throw new FileNotFoundException((string) relativeFolderUrl, httpRequestExceptionWithCode.ResponseBody, httpRequestExceptionWithCode);

                    throw;
                }
            }
        }

        #endregion DeleteFolderAsync

        #region RenameFolderAsync

        /// <param name="folder">Folder to rename - must provide a valid "ServerRelativeUrl" property.</param>
        /// <param name="newName">Unescaped proposed new folder name, must be a legal value, otherwise a <see cref="IllegalFileOrFolderNameException"/> will be thrown.</param>
        /// <param name="logger">Optional logger</param>
        [NotNull]
        [ItemNotNull]
        public Task<FolderInformation> RenameFolderAsync([NotNull] IFolder folder, [NotNull] string newName, ILogger logger = null)
        {
            // Both arguments are checked here as well, so bad input fails before the string
            // overload runs.
            Guard.IsNotNull(folder, nameof(folder));
            Guard.IsNotNullOrWhiteSpace(newName, nameof(newName));
            return RenameFolderAsync(folder.ServerRelativeUrl, newName, logger);
        }

        /// <param name="unescapedFolderUrl">The full Url of the folder to rename - this must be the server relative URL of the folder.</param>
        /// <param name="newName">Unescaped proposed new folder name, must be a legal value, otherwise a <see cref="IllegalFileOrFolderNameException"/> will be thrown.</param>
        /// <param name="logger">Optional logger</param>
        [NotNull]
        [ItemNotNull]
        public async Task<FolderInformation> RenameFolderAsync([NotNull] string unescapedFolderUrl, [NotNull] string newName, ILogger logger = null)
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            Guard.IsNotNullOrWhiteSpace(unescapedFolderUrl, nameof(unescapedFolderUrl));
            Guard.IsNotNullOrWhiteSpace(newName, nameof(newName));
            // The name is validated before any network call, so an illegal name never reaches the
            // server.
            if (!SharePointOnlineFileFolderNameSanitation.IsNameLegal(newName)) throw new IllegalFileOrFolderNameException(newName);

            var currentFolderUrl = new CytefenUrl(unescapedFolderUrl).GetHostRelativeUrl().GetUrlWithoutQueryString();
            // If Folders is null, the lifted comparison is false and no exception is thrown. It
            // throws only when a folder list exists and is empty.
            if (currentFolderUrl.Folders?.Count <= 0) throw new CannotRenameFolderException($"{currentFolderUrl} does not end in a folder that can be renamed");
            // The target URL is built from the current host-relative URL with the part after its
            // last slash replaced by newName.
            var targetFolderUrl = RestfulUrlTools.ReplaceEverythingAfterLastSlash((string) currentFolderUrl, newName);
            // The web is resolved from the source folder, and the move request is sent to that
            // web.
            var contextInformation = await _contextInformationProvider.GetContextInformationAsync((string) currentFolderUrl, logger).ConfigureAwait(false);
            var webUrl = contextInformation.WebFullUrl;

            string restUrl;
            var capability = await _contextProvider.GetCapabilitiesAsync().ConfigureAwait(false);
            if (capability.SupportsResourcePaths)
            {
                // Source and target both use decoded-URL encoding for MoveToUsingPath, in the @u
                // and @t aliases.
                var sourceUrlParameter = RestfulUrlTools.EncodeValueForRestDecodedUrlParameter(currentFolderUrl.ToString());
                var targetUrlParameter = RestfulUrlTools.EncodeValueForRestDecodedUrlParameter(targetFolderUrl);
                restUrl = UrlTools.CombineUrls(webUrl, $"_api/web/GetFolderByServerRelativePath(decodedUrl=@u)/MoveToUsingPath(decodedUrl=@t)?@u='{sourceUrlParameter}'&@t='{targetUrlParameter}'");
            }
            else
            {
                // The older MoveTo endpoint gets each URL URI-escaped and then escaped for its
                // quoted alias.
                var sourceUrlParameter = currentFolderUrl.ToString();
                sourceUrlParameter = Uri.EscapeUriString(sourceUrlParameter);
                sourceUrlParameter = RestfulUrlTools.EncodeValueForRestStringParameter(sourceUrlParameter);
                var targetUrlParameter = targetFolderUrl;
                targetUrlParameter = Uri.EscapeUriString(targetUrlParameter);
                targetUrlParameter = RestfulUrlTools.EncodeValueForRestStringParameter(targetUrlParameter);
                restUrl = UrlTools.CombineUrls(webUrl, $"_api/web/GetFolderByServerRelativeUrl(@u)/MoveTo(@t)?@u='{sourceUrlParameter}'&@t='{targetUrlParameter}'");
            }

            // The request message is disposed after sending. No X-HTTP-Method header is added
            // here.
            using (var request = new HttpRequestMessage(HttpMethod.Post, restUrl))
            {
                request.Headers.Add("X-RequestDigest", contextInformation.FormDigestValue);
                using (var client = await _contextProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false))
                {
                    try
                    {
                        using (await client.SendAsync(request).ConfigureAwait(false))
                        {
                        }
                    }
                    catch (HttpRequestExceptionWithCode httpRequestExceptionWithCode)
                    {
                        // The SharePoint error code is parsed from the response body. If parsing
                        // yields null or an unmatched code, the original exception is rethrown.
                        var sharePointCodeAndMessage = SharePointResponseCodeAndErrorMessage.ParseFromErrorResponseMessage(httpRequestExceptionWithCode.ResponseBody);
                        if (sharePointCodeAndMessage != null)
                        {
                            switch (sharePointCodeAndMessage.Code)
                            {
                                // Destination locked
                                case -2147018894:
                                    throw new FileLockException(targetFolderUrl, httpRequestExceptionWithCode.Message, httpRequestExceptionWithCode);

                                // Path too long
                                case -2146232832:
                                    throw new FileOrFolderPathTooLongException((string) currentFolderUrl, httpRequestExceptionWithCode.Message, httpRequestExceptionWithCode);

                                // Already exists
                                case -2130575257:
                                    throw new FolderExistsException(targetFolderUrl, httpRequestExceptionWithCode.Message, httpRequestExceptionWithCode);
                            }
                        }

                        throw;
                    }
                }
            }

            // The renamed folder is read back under its new URL through the per-instance cache, so
            // an entry already cached under that key is returned as is.
            return await GetFolderInformationAsync(targetFolderUrl).ConfigureAwait(false);
        }

        #endregion RenameFolderAsync

        /// <summary>
        /// Adds the request digest taken from the web's context, plus a POST method-override
        /// header, to every create request.
        /// </summary>
        [NotNull]
        private async Task EnsureRequestHeadersAsync(HttpRequestMessage request, string webUrl, ILogger logger)
        {
            // The context is looked up by web URL on every call. Whether this reaches the network
            // depends on the context provider's own caching.
            var contextInformation = await _contextInformationProvider.GetContextInformationAsync(webUrl, logger).ConfigureAwait(false);
            request.Headers.Add("X-RequestDigest", contextInformation.FormDigestValue);
            request.Headers.Add("X-HTTP-Method", "POST");
        }
    }
}
