/*
 * Wraps the SharePoint REST endpoints for single files: reading properties, downloading, deleting,
 * recycling, renaming, checking existence, and uploading with optional list-item metadata
 * afterwards. Most operations first resolve the web that owns the URL through a context provider,
 * then ask the client provider whether resource-path endpoints are supported. That answer picks
 * either a ...ByServerRelativePath(decodedUrl=...) query or a ...ByServerRelativeUrl(...) query,
 * each with its own encoding. Uploads funnel into UploadInternalAsync, which sends up to 50 MiB in
 * one POST and anything larger through a startUpload, continueUpload, finishUpload session keyed
 * by one Guid. Instances and their collaborators are obtained per CytefenHttpClientProvider
 * through GetOrCreate factories, and this class's own instances sit in a static 24-hour cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;
using CommunityToolkit.Diagnostics;
using Cytefen.Authentication.AzureContextProvider;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.HttpClients.NET.MessageHandlers.Progress;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Extensions;
using Cytefen.Restful.Shenanigans.Information.Capabilities;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.ErrorHandling;
using Cytefen.Restful.Shenanigans.Information.Field;
using Cytefen.Restful.Shenanigans.Information.File.Objects;
using Cytefen.Restful.Shenanigans.Information.Folder;
using Cytefen.Restful.Shenanigans.Information.Item;
using Cytefen.Restful.Shenanigans.Information.Item.Objects;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.Restful.Shenanigans.Information.RegionalSettings;
using Cytefen.Restful.Shenanigans.Information.RequiredInfo;
using Cytefen.Restful.Shenanigans.Metadata;
using Cytefen.Restful.Shenanigans.Metadata.Objects;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Exceptions;
using Cytefen.SharePoint.Abstractions.Model;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using Cytefen.UrlUtilities;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;

namespace Cytefen.Restful.Shenanigans.Information.File
{
    /// <summary>
    /// Fields are readonly references to collaborators plus constants, so no per-call state is
    /// stored on the instance; the static cache below hands one instance to every caller of the
    /// same client provider. Several public members are virtual: URL-based byte upload,
    /// TryDeleteFileAsync, CancelUploadAsync, EnsureFileExistAsync, SendAsync, the client-based
    /// FileExistsAsync and ContinueUploadAsync. A subclass can replace those steps of the upload
    /// session individually.
    /// </summary>
    [PublicAPI]
    public class FileOperationProvider
    {
        /// <summary>
        /// Process-wide cache mapping a CytefenHttpClientProvider instance to its
        /// FileOperationProvider. It is static, so all callers in the process share one map
        /// regardless of which instance they hold.
        /// </summary>
        [NotNull] private static readonly IAppCache PerClientProviderFileOperationProviderCache = CachingHelpers.CreateIsolatedMemoryAppCache();
        /// <summary>
        /// Absolute lifetime of a cached provider. Once 24 hours have passed, the entry expires
        /// however often it was used, and the next GetOrCreate call builds a fresh instance.
        /// </summary>
        private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24.0);
        [NotNull] private readonly CytefenHttpClientProvider _clientProvider;
        [NotNull] private readonly ItemOperationProvider _itemOperationProvider;
        [NotNull] internal readonly RequiredListInfoProvider _requiredListInfoProvider;
        [NotNull] private readonly ListOperationProvider _listOperationProvider;
        [NotNull] private readonly FieldOperationProvider _fieldOperationProvider;
        [NotNull] private readonly RegionalSettingsProvider _regionalSettingsProvider;
        [NotNull] private readonly ContextInformationProvider _contextInformationProvider;
        /// <summary>
        /// Size of every full chunk in a chunked upload session: 10 * 1024 * 1024 = 10,485,760
        /// bytes. All continueUpload offsets are multiples of this value.
        /// </summary>
        [NotNull] private const int CHUNK_SIZE = 10 * 1024 * 1024;
        /// <summary>
        /// Upper bound that UploadInternalAsync compares the byte count against; it equals
        /// int.MaxValue, 2,147,483,647.
        /// </summary>
        [NotNull] private const long MAX_FILE_SIZE = int.MaxValue;
        /// <summary>
        /// Dividing line between the two upload paths: payloads of at most 52,428,800 bytes (50
        /// MiB) go in a single POST, and larger ones go through the chunked session.
        /// </summary>
        [NotNull] private const int CHUNKING_LIMIT = 50 * 1024 * 1024;
        /// <summary>
        /// Largest payload the finishUpload request may carry. UploadMultiPartAsync folds trailing
        /// 10 MiB chunks into the final request as long as the result stays within this size.
        /// </summary>
        [NotNull] private const int MAX_LAST_CHUNK_SIZE = 50 * 1024 * 1024;
        [NotNull] private static readonly string GetFolderByServerRelativeUrlQueryPart = "getFolderByServerRelativeUrl(@fu)";
        [NotNull] private static readonly string GetFolderByServerRelativePathQueryPart = "getFolderByServerRelativePath(decodedurl=@fu)";
        [NotNull] private static readonly string AddFileByUrlQueryPart = "add(overwrite=@o,url=@fn)";
        [NotNull] private static readonly string AddFileByPathQueryPart = "addUsingPath(overwrite=@o,decodedurl=@fn)";
        [NotNull] private static readonly string GetFileByServerRelativeUrlQueryPart = "getFileByServerRelativeUrl(@fu)";
        [NotNull] private static readonly string GetFileByServerRelativePathQueryPart = "getFileByServerRelativePath(decodedurl=@fu)";

        /// <summary>
        /// Splits a provided fileUrl into its respective parts
        /// </summary>
        /// <param name="fileUrl"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        private static (string folderUrl, string fileName) SplitTargetUrl(string fileUrl)
        {
            // Whitespace-only input is rejected as well as null, with ArgumentNullException. The
            // URL-based overloads call this before creating any task, so a blank URL throws
            // synchronously instead of producing a faulted task.
            if (string.IsNullOrWhiteSpace(fileUrl))
                throw new ArgumentNullException(nameof(fileUrl), "Must have valid File Url to upload a file.");

            // The folder part is turned into a host-relative URL, while the file name is taken as
            // CytefenUrl parsed it. Callers pass both on to the matching folder-plus-name
            // overload.
            var targetFileCytefenUrl = new CytefenUrl(fileUrl);
            var folderUrl = targetFileCytefenUrl.GetUrlWithoutFile().GetHostRelativeUrl().ToString();
            var fileName = targetFileCytefenUrl.File;

            return (folderUrl, fileName);
        }

        /// <remarks>
        /// We use a cache for instances of <see cref="FileOperationProvider"/>, because if caching is disabled
        /// then very few classes will be able to use it as a dependency in DI, because too much
        /// frequently used code depends on this class.
        /// </remarks>
        [NotNull]
        public static FileOperationProvider GetOrCreateFileOperationProviderForClientProvider([NotNull] CytefenHttpClientProvider clientProvider)
        {
            // The null check runs before the cache is touched, so a null provider never reaches
            // the cache as a key.
            if (clientProvider == null) throw new ArgumentNullException(nameof(clientProvider));
            // GetOrAdd is keyed by the client provider instance. The factory sets the 24-hour
            // absolute expiry on the new entry and constructs the provider, whose own constructor
            // pulls collaborators from their caches.
            return PerClientProviderFileOperationProviderCache.GetOrAdd(clientProvider, ce =>
            {
                ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                return new FileOperationProvider(clientProvider);
            });
        }

        /// <summary>
        /// Builds no collaborator itself: each comes from its own GetOrCreate factory for the same
        /// client provider. A null client provider throws before any factory is called.
        /// </summary>
        [UsedImplicitly]
        public FileOperationProvider([NotNull] CytefenHttpClientProvider clientProvider)
        {
            _clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
            _contextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(clientProvider);
            _itemOperationProvider = ItemOperationProvider.GetOrCreateItemInformationProvidersForAzureContextProvider(clientProvider);
            _requiredListInfoProvider = RequiredListInfoProvider.GetOrCreateRegionalSettingsProviderForClientProvider(clientProvider);
            _listOperationProvider = ListOperationProvider.GetOrCreateListInformationProvidersForAzureContextProvider(clientProvider);
            _fieldOperationProvider = FieldOperationProvider.GetOrCreateFieldInformationProviderForAzureContextProvider(clientProvider);
            _regionalSettingsProvider = RegionalSettingsProvider.GetOrCreateRegionalSettingsProviderForClientProvider(clientProvider);
        }

        /// <summary>
        /// Returns information about a file, including all relevant properties
        /// </summary>
        [NotNull]
        [ItemNotNull]
        public async Task<FileInformation> GetFileInformationAsync([NotNull] string fileUrl, ILogger? logger = null)
        {
            // Whitespace-only URLs are rejected the same as null, before any network call.
            if (string.IsNullOrWhiteSpace(fileUrl))
                throw new ArgumentNullException(nameof(fileUrl));
            var fileCytefenUrl = new CytefenUrl(fileUrl);
            // The context lookup is done on the URL without its file segment. Its WebFullUrl
            // becomes both the base of the REST query and the URL the HTTP client is created for.
            var webUrl = (await _contextInformationProvider.GetContextInformationAsync((string) fileCytefenUrl.GetUrlWithoutFile(), logger).ConfigureAwait(false)).WebFullUrl;
            string query;
            //Choose the query by seeing if the detected REST-API of SharePoint-version supports getFileByServerRelativePath (by resource path, not by URL)
            var supportsResourcePaths = (await _clientProvider.GetCapabilitiesAsync().ConfigureAwait(false)).SupportsResourcePaths;
            if (supportsResourcePaths)
            {
                // Resource-path branch: the host-relative file URL is encoded for a decodedUrl
                // parameter and bound to the @f alias in the query string.
                var hostRelativeFileCytefenUrl = (string) fileCytefenUrl.GetHostRelativeUrl();
                var encodedHostRelativeFileCytefenUrl = RestfulUrlTools.EncodeValueForRestDecodedUrlParameter(hostRelativeFileCytefenUrl);

                query = UrlTools.CombineUrls(webUrl, "/_api/web/GetFileByServerRelativePath(decodedUrl=@f)?" + $"@f='{encodedHostRelativeFileCytefenUrl}'");
            }
            else
            {
                //URL --- Is not supported prior to SharePoint Online May 2019 release and on-premises version of SharePoint Server 2013 Feature Pack 2
                var hostRelativeFileUrlEscaped = Uri.EscapeDataString((string) fileCytefenUrl.GetHostRelativeUrl());

                // Legacy branch: Uri.EscapeDataString percent-encodes every reserved character
                // including '/', so the whole host-relative path becomes a single escaped value
                // bound to @f.
                query = UrlTools.CombineUrls(webUrl, "/_api/web/GetFileByServerRelativeUrl(@f)?" + $"@f='{hostRelativeFileUrlEscaped}'");
            }

            // The client is created for this call and disposed when the method returns. Nothing
            // here catches errors, so any exception from GetXElementAsync propagates unchanged.
            // The XML result is handed straight to the FileInformation factory.
            using var client = await _clientProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false);
            return FileInformation.RestXmlFactory.Create(await client.GetXElementAsync(query).ConfigureAwait(false));
        }

        /// <inheritdoc cref="DownloadFileAsync(string, ILogger)"/>
        [ItemNotNull]
        [NotNull]
        public Task<byte[]> DownloadFileAsync(FileInformation fileInformation, ILogger? logger = null)
        {
            // Delegates with the file's ServerRelativeUrl, which the URL overload then treats like
            // any other host-relative input.
            Guard.IsNotNull(fileInformation, nameof(fileInformation));
            return DownloadFileAsync(fileInformation.ServerRelativeUrl, logger);
        }

        /// <summary>
        /// Downloads a provided file and returns it as a byte array
        /// </summary>
        /// <param name="unescapedFileUrl">Escaped or unescaped host-relative or absolute url to the file.</param>
        /// <param name="logger"></param>
        [ItemNotNull]
        [NotNull]
        public async Task<byte[]> DownloadFileAsync([NotNull] string unescapedFileUrl, ILogger? logger = null)
        {
            Guard.IsNotNullOrWhiteSpace(unescapedFileUrl, nameof(unescapedFileUrl));
            // An absolute or host-relative input, with or without a query string, is reduced to
            // the same host-relative path. That path is used for both the request and the error
            // report.
            var fileCytefenUrl = new CytefenUrl(unescapedFileUrl);
            var relativeFileCytefenUrl = fileCytefenUrl.GetHostRelativeUrl().GetUrlWithoutQueryString();
            // Only the folder part is used for the context lookup that finds the owning web; the
            // file path itself goes into the query.
            var fileFolderUrl = UrlTools.TrimFileFromUrl((string) relativeFileCytefenUrl);
            var webUrl = (await _contextInformationProvider.GetContextInformationAsync(fileFolderUrl, logger).ConfigureAwait(false)).WebFullUrl;

            string queryUrl;
            var supportsResourcePaths = (await _clientProvider.GetCapabilitiesAsync().ConfigureAwait(false)).SupportsResourcePaths;

            if (supportsResourcePaths)
            {
                var hostRelativeFileUrlEncoded = relativeFileCytefenUrl.ToString();
                // Resource-path encoding runs in two passes, in this order. First come the
                // characters a resource path needs escaped, then the quoting rules for a value
                // inside a REST string literal.
                hostRelativeFileUrlEncoded = RestfulUrlTools.EncodeCharactersForResourcePath(hostRelativeFileUrlEncoded);
                hostRelativeFileUrlEncoded = RestfulUrlTools.EncodeValueForRestStringParameter(hostRelativeFileUrlEncoded);

                //binaryStringResponseBody is important for downloading raw data from a HTTP endpoint
                queryUrl = UrlTools.CombineUrls(webUrl, "_api/web/GetFileByServerRelativePath(decodedUrl=@u)/$value?binaryStringResponseBody=true" + $"&@u='{hostRelativeFileUrlEncoded}'");
            }
            else
            {
                var hostRelativeFileUrlEncoded = relativeFileCytefenUrl.ToString();
                // The legacy form escapes with Uri.EscapeUriString, which leaves reserved
                // characters such as '/' as they are. It then applies the same REST string-literal
                // encoding as the other branch.
                hostRelativeFileUrlEncoded = Uri.EscapeUriString(hostRelativeFileUrlEncoded);
                hostRelativeFileUrlEncoded = RestfulUrlTools.EncodeValueForRestStringParameter(hostRelativeFileUrlEncoded);

                queryUrl = UrlTools.CombineUrls(
                    webUrl,
                    "_api/web/GetFileByServerRelativeUrl(@u)/$value?"
                    + "binaryStringResponseBody=true"
                    + $"&@u='{hostRelativeFileUrlEncoded}'");
            }

            // The client is disposed after the download, and the whole file body is returned in
            // memory as one byte array.
            using var client = await _clientProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false);
            try
            {
                //We do not need to set X-HTTP-Method when reading, because the default HTTP method of HttpRequestMessage is GET
                return await client.GetByteArrayAsync(queryUrl).ConfigureAwait(false);
            }
            catch (HttpClients.Exceptions.HttpRequestExceptionWithCode httpRequestException)
            {
                // Only a 404 becomes the library's FileNotFoundException, carrying the
                // host-relative URL and the response body. Every other status is rethrown
                // unchanged.
                if (httpRequestException.StatusCode == 404)
                    throw new Exceptions.FileNotFoundException((string) relativeFileCytefenUrl, httpRequestException.ResponseBody, httpRequestException);

                throw;
            }
        }

        /// <inheritdoc cref="DeleteFileAsync(string,string,ILogger)"/>
        [NotNull]
        public Task DeleteFileAsync([NotNull] FileInformation fileInformation, ILogger? logger = null)
        {
            Guard.IsNotNull(fileInformation, nameof(fileInformation));

            // Attachment file information is refused before any request; the exception text points
            // callers to the attachment provider instead.
            if (fileInformation is Attachment.AttachmentFileInformation)
                throw new RestfulNotSupportedException("DeleteFileAsync cannot delete $AttachmentFileInformation. Use DeleteAttachmentAsync-method on AttachmentOperationsProvider", null);

            // The ETag is forwarded, so the delete request carries an IF-Match header for that
            // version of the file.
            return DeleteFileAsync(fileInformation.ServerRelativeUrl, fileInformation.ETag, logger);
        }

        /// <summary>
        /// Deletes a file or files (treated file object, not a folder)
        /// </summary>
        /// <param name="unescapedFileUrl">Escaped or unescaped host-relative or absolute url to the file.</param>
        /// <param name="eTag"></param>
        /// <param name="logger"></param>
        /// <exception cref="CytefenArgumentNullException"></exception>
        /// <exception cref="Exceptions.FileNotFoundException"></exception>
        /// <returns></returns>
        [NotNull]
        public async Task DeleteFileAsync([NotNull] string unescapedFileUrl, string? eTag = null, ILogger? logger = null)
        {
            Guard.IsNotNullOrWhiteSpace(unescapedFileUrl, nameof(unescapedFileUrl));

            var fileCytefenUrl = new CytefenUrl(unescapedFileUrl);
            var relativeFileCytefenUrl = fileCytefenUrl.GetHostRelativeUrl().GetUrlWithoutQueryString();
            var fileFolderUrl = UrlTools.TrimFileFromUrl((string) relativeFileCytefenUrl);
            // The context information is kept whole because the DELETE needs both its web URL and
            // its form digest.
            var contextInformation = await _contextInformationProvider.GetContextInformationAsync(fileFolderUrl, logger).ConfigureAwait(false);
            var webUrl = contextInformation.WebFullUrl;

            string requestUrl;
            var supportsResourcePaths = (await _clientProvider.GetCapabilitiesAsync().ConfigureAwait(false)).SupportsResourcePaths;

            if (supportsResourcePaths)
            {
                var hostRelativeFileUrlEncoded = relativeFileCytefenUrl.ToString();
                hostRelativeFileUrlEncoded = RestfulUrlTools.EncodeCharactersForResourcePath(hostRelativeFileUrlEncoded);
                hostRelativeFileUrlEncoded = RestfulUrlTools.EncodeValueForRestStringParameter(hostRelativeFileUrlEncoded);

                // The same file selector as the download, without the $value segment. Deleting
                // addresses the file resource itself.
                requestUrl = UrlTools.CombineUrls(webUrl, "_api/web/GetFileByServerRelativePath(decodedUrl=@u)" + "?" + $"@u='{hostRelativeFileUrlEncoded}'");
            }
            else
            {
                var hostRelativeFileUrlEncoded = relativeFileCytefenUrl.ToString();
                hostRelativeFileUrlEncoded = Uri.EscapeUriString(hostRelativeFileUrlEncoded);
                hostRelativeFileUrlEncoded = RestfulUrlTools.EncodeValueForRestStringParameter(hostRelativeFileUrlEncoded);

                requestUrl = UrlTools.CombineUrls(webUrl, "_api/web/GetFileByServerRelativeUrl(@u)" + "?" + $"@u='{hostRelativeFileUrlEncoded}'");
            }

            // The request is an HTTP DELETE and also carries X-HTTP-Method: DELETE. The form
            // digest from the context lookup goes into X-RequestDigest.
            var request = new HttpRequestMessage(HttpMethod.Delete, requestUrl);
            request.Headers.Add("X-RequestDigest", contextInformation.FormDigestValue);
            request.Headers.Add("X-HTTP-Method", "DELETE");
            // With a null or blank ETag no IF-Match header is sent, so the delete does not depend
            // on the file's version. Otherwise the ETag is first encoded for use in the header.
            if (!string.IsNullOrWhiteSpace(eTag))
                request.Headers.Add("IF-Match", RestfulUrlTools.EncodeETagForRequestHeader(eTag));

            using var client = await _clientProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false);
            try
            {
                // The response is disposed at once. Success is signalled only by the absence of an
                // exception, because the status is not inspected here.
                using var _ = await SendAsync(client, request).ConfigureAwait(false);
            }
            catch (HttpClients.Exceptions.HttpRequestExceptionWithCode httpRequestException)
            {
                // A 404 is mapped to FileNotFoundException exactly as in the download; any other
                // status error is rethrown.
                if (httpRequestException.StatusCode == 404)
                    throw new Exceptions.FileNotFoundException((string) relativeFileCytefenUrl, httpRequestException.ResponseBody, httpRequestException);

                throw;
            }
        }

        /// <remarks>
        /// This API does no longer work in SharePoint 2019.
        /// <see href="https://techcommunity.microsoft.com/t5/microsoft-365-pnp-blog/discontinued-api-recycle-and-restore-file-and-folder-side-by/ba-p/2615767"/>
        /// </remarks>
        /// <inheritdoc cref="RecycleFileAsync(string,string,ILogger)"/>
        [NotNull]
        public Task RecycleFileAsync([NotNull] FileInformation fileInformation, ILogger? logger = null)
        {
            // Same routing as DeleteFileAsync: attachments are refused, and the server-relative
            // URL and ETag are forwarded to the URL overload.
            Guard.IsNotNull(fileInformation, nameof(fileInformation));

            if (fileInformation is Attachment.AttachmentFileInformation)
                throw new RestfulNotSupportedException("DeleteFileAsync cannot delete $AttachmentFileInformation. Use DeleteAttachmentAsync-method on AttachmentOperationsProvider", null);

            return RecycleFileAsync(fileInformation.ServerRelativeUrl, fileInformation.ETag, logger);
        }

        /// <summary>
        /// Recycles a file or files (treated file object, not a folder)
        /// </summary>
        /// <param name="unescapedFileUrl">Escaped or unescaped host-relative or absolute url to the file.</param>
        /// <param name="eTag"></param>
        /// <param name="logger"></param>
        /// <remarks>
        /// This API does no longer work in SharePoint 2019.
        /// <see href="https://techcommunity.microsoft.com/t5/microsoft-365-pnp-blog/discontinued-api-recycle-and-restore-file-and-folder-side-by/ba-p/2615767"/>
        /// </remarks>
        /// <exception cref="CytefenArgumentNullException"></exception>
        /// <exception cref="Exceptions.FileNotFoundException"></exception>
        /// <returns></returns>
        [NotNull]
        public async Task RecycleFileAsync([NotNull] string unescapedFileUrl, string? eTag = null, ILogger? logger = null)
        {
            Guard.IsNotNullOrWhiteSpace(unescapedFileUrl, nameof(unescapedFileUrl));

            var fileCytefenUrl = new CytefenUrl(unescapedFileUrl);

            var relativeFileCytefenUrl = fileCytefenUrl.GetHostRelativeUrl().GetUrlWithoutQueryString();
            var fileFolderUrl = UrlTools.TrimFileFromUrl((string) relativeFileCytefenUrl);
            var contextInformation = await _contextInformationProvider.GetContextInformationAsync(fileFolderUrl, logger).ConfigureAwait(false);
            var webUrl = contextInformation.WebFullUrl;

            string requestUrl;
            var supportsResourcePaths = (await _clientProvider.GetCapabilitiesAsync().ConfigureAwait(false)).SupportsResourcePaths;

            if (supportsResourcePaths)
            {
                var hostRelativeFileUrlEncoded = relativeFileCytefenUrl.ToString();
                hostRelativeFileUrlEncoded = RestfulUrlTools.EncodeCharactersForResourcePath(hostRelativeFileUrlEncoded);
                hostRelativeFileUrlEncoded = RestfulUrlTools.EncodeValueForRestStringParameter(hostRelativeFileUrlEncoded);

                // recycle() is appended after the file selector in both branches, so the two forms
                // differ only in selector and encoding.
                requestUrl = UrlTools.CombineUrls(webUrl, "_api/web/GetFileByServerRelativePath(decodedUrl=@u)/recycle()" + "?" + $"@u='{hostRelativeFileUrlEncoded}'");
            }
            else
            {
                var hostRelativeFileUrlEncoded = relativeFileCytefenUrl.ToString();
                hostRelativeFileUrlEncoded = Uri.EscapeUriString(hostRelativeFileUrlEncoded);
                hostRelativeFileUrlEncoded = RestfulUrlTools.EncodeValueForRestStringParameter(hostRelativeFileUrlEncoded);

                requestUrl = UrlTools.CombineUrls(webUrl, "_api/web/GetFileByServerRelativeUrl(@u)/recycle()" + "?" + $"@u='{hostRelativeFileUrlEncoded}'");
            }

            // Recycling is a POST carrying the same digest and optional IF-Match as the delete.
            // Only the HTTP method and the recycle() segment differ from DeleteFileAsync.
            var request = new HttpRequestMessage(HttpMethod.Post, requestUrl);
            request.Headers.Add("X-RequestDigest", contextInformation.FormDigestValue);
            request.Headers.Add("X-HTTP-Method", "POST");
            if (!string.IsNullOrWhiteSpace(eTag))
                request.Headers.Add("IF-Match", RestfulUrlTools.EncodeETagForRequestHeader(eTag));

            using var client = await _clientProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false);
            try
            {
                using var _ = await SendAsync(client, request).ConfigureAwait(false);
            }
            catch (HttpClients.Exceptions.HttpRequestExceptionWithCode httpRequestException)
            {
                // A 404 becomes FileNotFoundException for the host-relative path; other status
                // errors propagate.
                if (httpRequestException.StatusCode == 404)
                    throw new Exceptions.FileNotFoundException((string) relativeFileCytefenUrl, httpRequestException.ResponseBody, httpRequestException);

                throw;
            }
        }

        /// <summary>
        /// Upload without list-item handling. It goes through UploadFileInternalAsync, which uses
        /// the lighter upload-information lookup and does not expand the list item. The item
        /// information is discarded here.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        public async Task<UploadFileResult> UploadFileAnywhereAsync([NotNull] string folderUrl, [NotNull] string fileName, byte[] data, bool overwrite = false, ILogger? logger = null)
        {
            // Only data is passed and the stream argument is null; the internal method rejects the
            // call when data is null too.
            var (uploadFileResult, _) = await UploadFileInternalAsync(folderUrl, fileName, data, null, overwrite, logger).ConfigureAwait(false);
            return uploadFileResult;
        }

        /// <inheritdoc cref="UploadFileAnywhereAsync(string,string,byte[],bool,ILogger?)"/>
        [NotNull]
        [ItemNotNull]
        public Task<UploadFileResult> UploadFileAnywhereAsync(string fileUrl, byte[] data, bool overwrite = false, ILogger? logger = null)
        {
            // Splitting happens before the task exists, so a blank URL throws synchronously rather
            // than as a faulted task.
            var (folderUrl, fileName) = SplitTargetUrl(fileUrl);
            return UploadFileAnywhereAsync(folderUrl, fileName, data, overwrite, logger);
        }

        /// <inheritdoc cref="UploadFileAnywhereAsync(string,string,System.IO.Stream,bool,ILogger?)"/>
        [NotNull]
        [ItemNotNull]
        public Task<UploadFileResult> UploadFileAnywhereAsync(string fileUrl, Stream stream, bool overwrite = false, ILogger? logger = null)
        {
            // Same splitting for the stream variant. The stream is read to the end later, inside
            // UploadFileInternalAsync.
            var (folderUrl, fileName) = SplitTargetUrl(fileUrl);
            return UploadFileAnywhereAsync(folderUrl, fileName, stream, overwrite, logger);
        }

        /// <inheritdoc cref="UploadFileAnywhereAsync(string,string,byte[],bool,ILogger?)"/>
        [NotNull]
        [ItemNotNull]
        public async Task<UploadFileResult> UploadFileAnywhereAsync([NotNull] string folderUrl, [NotNull] string fileName, [NotNull] Stream stream, bool overwrite = false, ILogger? logger = null)
        {
            // The stream is passed instead of data, and the internal method reads it completely
            // into memory before uploading.
            var (uploadFileResult, _) = await UploadFileInternalAsync(folderUrl, fileName, null, stream, overwrite, logger).ConfigureAwait(false);
            return uploadFileResult;
        }

        /// <inheritdoc cref="UploadFileAsync(string,string,byte[],IReadOnlyDictionary{string,object},bool,ILogger?,IProgress{FileProgressInformation}?)"/>
        [NotNull]
        [ItemNotNull]
        public async Task<UploadFileToLibraryResult> UploadFileAsync([NotNull] string folderUrl, [NotNull] string fileName, byte[] data, bool overwrite = false, ILogger? logger = null)
        {
            // No metadata is passed, yet UploadFileAndSetMetadataInternalAsync still calls
            // UpdateItemAsync with an empty dictionary after a successful upload. The returned
            // metadata result is dropped here.
            var (uploadFileResult, itemInformation, _) = await UploadFileAndSetMetadataInternalAsync(folderUrl, fileName, null, null, data, null, overwrite, logger).ConfigureAwait(false);
            return UploadFileToLibraryResult.Create(uploadFileResult, itemInformation);
        }

        /// <inheritdoc cref="UploadFileAsync(string,string,byte[],bool,ILogger?)"/>
        [NotNull]
        [ItemNotNull]
        public virtual Task<UploadFileToLibraryResult> UploadFileAsync(string fileUrl, byte[] data, bool overwrite = false, ILogger? logger = null)
        {
            // Virtual, so a subclass can replace the URL-based byte upload without touching the
            // folder-and-name overloads it calls.
            var (folderUrl, fileName) = SplitTargetUrl(fileUrl);
            return UploadFileAsync(folderUrl, fileName, data, overwrite, logger);
        }

        /// <inheritdoc cref="UploadFileAsync(string,string,System.IO.Stream,bool,ILogger?,IProgress{FileProgressInformation}?)"/>
        [NotNull]
        [ItemNotNull]
        public Task<UploadFileToLibraryResult> UploadFileAsync(string fileUrl, Stream stream, bool overwrite = false, ILogger? logger = null)
        {
            var (folderUrl, fileName) = SplitTargetUrl(fileUrl);
            // The progress reporter is passed as null explicitly, so this overload reports no
            // progress.
            return UploadFileAsync(folderUrl, fileName, stream, overwrite, logger, null);
        }

        /// <summary>
        /// Used to upload a file (not called upload file because we use the chunking method now, to handle files bigger than 2 MB)
        /// </summary>
        /// <exception cref="RestfulException"></exception>
        [ItemNotNull]
        [NotNull]
        public async Task<UploadFileToLibraryResult> UploadFileAsync([NotNull] string folderUrl, [NotNull] string fileName, [NotNull] Stream stream, bool overwrite = false, ILogger? logger = null, IProgress<FileProgressInformation>? progress = null)
        {
            // The overloads that take a progress reporter pass it through; the others leave it
            // null. Progress only reaches single-part uploads, because UploadInternalAsync does
            // not forward it to the chunked path.
            var (uploadFileResult, itemInformation, _) = await UploadFileAndSetMetadataInternalAsync(folderUrl, fileName, null, null, null, stream, overwrite, logger, progress).ConfigureAwait(false);
            return UploadFileToLibraryResult.Create(uploadFileResult, itemInformation);
        }

        /// <inheritdoc cref="UploadFileAsync(string,string,byte[],IReadOnlyDictionary{string,object},bool,ILogger?,IProgress{FileProgressInformation}?)"/>
        [NotNull]
        [ItemNotNull]
        public async Task<UploadFileToLibraryAndSetMetadataResult> UploadFileAsync([NotNull] string folderUrl, [NotNull] string fileName, byte[]? data, [NotNull] IReadOnlyDictionary<string, string> metadataJsonValues, bool overwrite = false, ILogger? logger = null)
        {
            // metadataJsonValues are used verbatim as field values. No list-field lookup or
            // regional-settings conversion happens on this path.
            var (uploadFileResult, itemInformation, setMetadataResult) = await UploadFileAndSetMetadataInternalAsync(folderUrl, fileName, metadataJsonValues, null, data, null, overwrite, logger).ConfigureAwait(false);
            return new UploadFileToLibraryAndSetMetadataResult(UploadFileToLibraryResult.Create(uploadFileResult, itemInformation), setMetadataResult);
        }

        /// <inheritdoc cref="UploadFileAsync(string,string,byte[],IReadOnlyDictionary{string,string},bool,ILogger?)"/>
        [NotNull]
        [ItemNotNull]
        public Task<UploadFileToLibraryAndSetMetadataResult> UploadFileAsync([NotNull] string fileUrl, byte[]? data, [NotNull] IReadOnlyDictionary<string, string> metadataJsonValues, bool overwrite = false, ILogger? logger = null)
        {
            // Splits the URL, then delegates to the folder-plus-name overload with the same JSON
            // values.
            var (folderUrl, fileName) = SplitTargetUrl(fileUrl);
            return UploadFileAsync(folderUrl, fileName, data, metadataJsonValues, overwrite, logger);
        }

        /// <inheritdoc cref="UploadFileAsync(string,string,System.IO.Stream,IReadOnlyDictionary{string,object},bool,ILogger?,IProgress{FileProgressInformation}?)"/>
        [NotNull]
        [ItemNotNull]
        public async Task<UploadFileToLibraryAndSetMetadataResult> UploadFileAsync([NotNull] string folderUrl, [NotNull] string fileName, Stream? stream, [NotNull] IReadOnlyDictionary<string, string> metadataJsonValues, bool overwrite = false, ILogger? logger = null)
        {
            // Stream variant of the JSON-values upload. The stream may be null only if the call
            // still fails validation in the internal method.
            var (uploadFileResult, itemInformation, setMetadataResult) = await UploadFileAndSetMetadataInternalAsync(folderUrl, fileName, metadataJsonValues, null, null, stream, overwrite, logger).ConfigureAwait(false);
            return new UploadFileToLibraryAndSetMetadataResult(UploadFileToLibraryResult.Create(uploadFileResult, itemInformation), setMetadataResult);
        }

        /// <inheritdoc cref="UploadFileAsync(string,string,System.IO.Stream,IReadOnlyDictionary{string,object},bool,ILogger?)"/>
        [NotNull]
        [ItemNotNull]
        public Task<UploadFileToLibraryAndSetMetadataResult> UploadFileAsync([NotNull] string fileUrl, Stream? stream, [NotNull] IReadOnlyDictionary<string, string> metadataJsonValues, bool overwrite = false, ILogger? logger = null)
        {
            var (folderUrl, fileName) = SplitTargetUrl(fileUrl);
            return UploadFileAsync(folderUrl, fileName, stream, metadataJsonValues, overwrite, logger);
        }

        /// <inheritdoc cref="UploadFileAndSetMetadataInternalAsync(string,string,System.Collections.Generic.IReadOnlyDictionary{string,string},System.Collections.Generic.IReadOnlyDictionary{string,object},byte[],System.IO.Stream,bool,Cytefen.Logging.ILogger,System.IProgress{Cytefen.Restful.Shenanigans.Information.File.Objects.FileProgressInformation})"/>
        [NotNull]
        [ItemNotNull]
        public async Task<UploadFileToLibraryAndSetMetadataResult> UploadFileAsync([NotNull] string folderUrl, [NotNull] string fileName, byte[]? data, [NotNull] IReadOnlyDictionary<string, object> metadata, bool overwrite = false, ILogger? logger = null, IProgress<FileProgressInformation>? progress = null)
        {
            // Object metadata is converted to JSON field values while the upload is running. The
            // conversion uses the target list's fields and the regional settings of its web.
            var (uploadFileResult, itemInformation, setMetadataResult) = await UploadFileAndSetMetadataInternalAsync(folderUrl, fileName, null, metadata, data, null, overwrite, logger, progress).ConfigureAwait(false);
            return new UploadFileToLibraryAndSetMetadataResult(UploadFileToLibraryResult.Create(uploadFileResult, itemInformation), setMetadataResult);
        }

        /// <inheritdoc cref="UploadFileAsync(string,string,byte[],IReadOnlyDictionary{string,object},bool,ILogger?,IProgress{FileProgressInformation}?)"/>
        [NotNull]
        [ItemNotNull]
        public Task<UploadFileToLibraryAndSetMetadataResult> UploadFileAsync([NotNull] string fileUrl, byte[]? data, [NotNull] IReadOnlyDictionary<string, object> metadata, bool overwrite = false, ILogger? logger = null)
        {
            var (folderUrl, fileName) = SplitTargetUrl(fileUrl);
            return UploadFileAsync(folderUrl, fileName, data, metadata, overwrite, logger);
        }

        /// <inheritdoc cref="UploadFileAsync(string,string,byte[],IReadOnlyDictionary{string,object},bool,ILogger?,IProgress{FileProgressInformation}?)"/>
        [NotNull]
        [ItemNotNull]
        public async Task<UploadFileToLibraryAndSetMetadataResult> UploadFileAsync([NotNull] string folderUrl, [NotNull] string fileName, Stream? stream, [NotNull] IReadOnlyDictionary<string, object> metadata, bool overwrite = false, ILogger? logger = null, IProgress<FileProgressInformation>? progress = null)
        {
            // Stream variant of the object-metadata upload. It shares the same validation and the
            // same parallel metadata generation.
            var (uploadFileResult, itemInformation, setMetadataResult) = await UploadFileAndSetMetadataInternalAsync(folderUrl, fileName, null, metadata, null, stream, overwrite, logger, progress).ConfigureAwait(false);
            return new UploadFileToLibraryAndSetMetadataResult(UploadFileToLibraryResult.Create(uploadFileResult, itemInformation), setMetadataResult);
        }

        /// <inheritdoc cref="UploadFileAsync(string,string,System.IO.Stream,IReadOnlyDictionary{string,object},bool,ILogger?,IProgress{FileProgressInformation}?)"/>
        [NotNull]
        [ItemNotNull]
        public Task<UploadFileToLibraryAndSetMetadataResult> UploadFileAsync(string fileUrl, Stream? stream, [NotNull] IReadOnlyDictionary<string, object> metadata, bool overwrite = false, ILogger? logger = null)
        {
            var (folderUrl, fileName) = SplitTargetUrl(fileUrl);
            return UploadFileAsync(folderUrl, fileName, stream, metadata, overwrite, logger);
        }

        /// <param name="folderUrl">Escaped or unescaped full url to the folder.</param>
        [ItemNotNull]
        [NotNull]
        private async Task<(UploadFileResult UploadFileResult, ItemInformation? ItemInformation)> UploadFileInternalAsync([NotNull] string folderUrl, [NotNull] string fileName, byte[]? data, Stream? stream, bool overwrite, ILogger? logger = null)
        {
            // Only null is rejected for folderUrl, while fileName must be non-blank. At least one
            // of data and stream is required; if both are given, data wins and the stream is never
            // read.
            if (folderUrl == null)
                throw new ArgumentNullException(nameof(folderUrl));
            if (string.IsNullOrWhiteSpace(fileName))
                throw new ArgumentNullException(nameof(fileName), "Value must be a valid filename, not containing directory or other path info");
            if (data == null && stream == null)
                throw new ArgumentException("UploadFileAndSetMetadataInternalAsync must either have valid data or valid stream arguments");

            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            logger ??= LoggingTools.NullLoggerInstance;

            // ReSharper disable once MethodSupportsCancellation
            var infoTask = _requiredListInfoProvider.GetRequiredUploadInformationAsync(folderUrl, logger);

            // Convert the stream to a byte array BNefore doing any call, so we make sure the stream is available to read for the api call
            // (if its a network stream, its blocking requiring the callstack to save resources)
            if (data == null)
                data = await stream!.ReadAllBytesAsync().ConfigureAwait(false);

            // The upload-information lookup started before the stream was read, so the two
            // overlap. Awaiting it yields the web URL and form digest the upload needs.
            var (webUrl, formDigestValue) = await infoTask.ConfigureAwait(false);

            // expandListItem is false, so no $Expand option is requested. Any ItemInformation
            // returned is whatever the response contains without it.
            var (uploadFileResult, itemInformation) = await UploadInternalAsync(webUrl, folderUrl, fileName, overwrite, data, formDigestValue, false, logger).ConfigureAwait(false);

            return (uploadFileResult, itemInformation);
        }

        /// <summary>
        /// Shared core of every library upload. It validates the input, reads the stream, starts
        /// the upload, optionally converts object metadata in parallel, and finally updates the new
        /// list item. jsonValues take precedence over metadata: metadata is converted only when
        /// jsonValues is null and metadata has at least one entry.
        /// </summary>
        [ItemNotNull]
        [NotNull]
        private async Task<(UploadFileResult UploadFileResult, ItemInformation? ItemInformation, ISetMetadataResult? SetMetadataResult)> UploadFileAndSetMetadataInternalAsync(
            [NotNull] string folderUrl, [NotNull] string fileName, IReadOnlyDictionary<string, string>? jsonValues, IReadOnlyDictionary<string, object>? metadata, byte[]? data, Stream? stream, bool overwrite, ILogger? logger = null, IProgress<FileProgressInformation>? progress = null)
        {
            // The try covers the whole method, but only SharePointListNotFoundException becomes a
            // failed result. Argument errors and every other exception propagate to the caller.
            try
            {
                if (folderUrl == null)
                    throw new ArgumentNullException(nameof(folderUrl));
                if (string.IsNullOrWhiteSpace(fileName))
                    throw new ArgumentNullException(nameof(fileName), "Value must be a valid filename, not containing directory or other path info");
                if (data == null && stream == null)
                    throw new ArgumentException("UploadFileAndSetMetadataInternalAsync must either have valid data or valid stream arguments");

                // ReSharper disable once ConditionIsAlwaysTrueOrFalse
                logger ??= LoggingTools.NullLoggerInstance;

                // ReSharper disable once MethodSupportsCancellation
                var infoTask = _requiredListInfoProvider.GetRequiredListInformationAsync(folderUrl, logger);

                // Convert the stream to a byte array Before doing any call, so we make sure the stream is available to read for the api call
                // (if its a network stream, its blocking requiring the callstack to save resources)
                if (data == null)
                    data = await stream!.ReadAllBytesAsync().ConfigureAwait(false);

                // The list lookup returns four values, of which only the web URL and the form
                // digest are used.
                var (webUrl, _, formDigestValue, _) = await infoTask.ConfigureAwait(false);

                // The upload task starts without being awaited, so the metadata generation below
                // can run at the same time. expandListItem is true so that the new item's ID comes
                // back in the response.
                var uploadTask = UploadInternalAsync(webUrl, folderUrl, fileName, overwrite, data, formDigestValue, true, logger, progress);

                Task<GenerateUpdateValuesResult>? jsonValuesTask = null;
                // For example, jsonValues null with metadata holding one entry starts generation.
                // An empty metadata dictionary, or any non-null jsonValues, skips it.
                if (jsonValues == null && metadata is {Count: > 0})
                {
                    jsonValuesTask = GenerateMetadataInternalAsync(folderUrl, metadata);
                }

                // The upload is awaited before the generated values, so a failing upload is
                // detected without waiting for the conversion.
                var (uploadFileResult, itemInformation) = await uploadTask.ConfigureAwait(false);

                // A failed upload returns at once with no metadata result. A started generation
                // task is not awaited in that case.
                if (!uploadFileResult.Success)
                {
                    return (uploadFileResult, itemInformation, null);
                }

                if (jsonValuesTask != null)
                {
                    //Successfully uploaded the file, we want to generate the update values before trying to update the item.
                    var generateUpdateValuesResult = await jsonValuesTask.ConfigureAwait(false);
                    // If generation reported an exception, its values are discarded and jsonValues
                    // stays null, so the item is updated with an empty dictionary. Otherwise every
                    // per-field entry is flattened into one map. A repeated field name would make
                    // ToDictionary throw ArgumentException.
                    if (!generateUpdateValuesResult.HasException)
                        jsonValues = generateUpdateValuesResult.GeneratedUpdateValues.SelectMany(gv => gv.FieldNameAndJsonValues).ToDictionary(jf => jf.FieldName, jf => jf.FieldValue);
                }

                // The item ID comes from the ListItemAllFields entry expanded in the upload
                // response. A null jsonValues is replaced by an empty dictionary before the
                // update.
                var setMetadataResult = await _itemOperationProvider.UpdateItemAsync(folderUrl, itemInformation.Id, jsonValues ?? new Dictionary<string, string>(), true, logger).ConfigureAwait(false);

                return (uploadFileResult, itemInformation, setMetadataResult);
            }
            catch (SharePointListNotFoundException listNotFoundException)
            {
                // A missing list is reported as a failed UploadFileResult with neither item nor
                // metadata result.
                return (new UploadFileResult(listNotFoundException), null, null);
            }
        }

        /// <param name="folderUrl">Escaped or unescaped full url to the folder.</param>
        [NotNull]
        private async Task<GenerateUpdateValuesResult> GenerateMetadataInternalAsync([NotNull] string folderUrl, IReadOnlyDictionary<string, object>? metadata)
        {
            // Blank folder URLs throw. Empty or null metadata returns null, a case its only caller
            // never hits because it checks Count first.
            if (string.IsNullOrWhiteSpace(folderUrl))
                throw new ArgumentNullException(nameof(folderUrl));

            if (metadata is not {Count: > 0})
                return null!; // suppressed deliberately. The caller has to handle this anyway.

            var clientProvider = _clientProvider;
            var listOperationProvider = _listOperationProvider;
            var fieldInformationProvider = _fieldOperationProvider;
            var regionalSettingsProvider = _regionalSettingsProvider;

            // The list is resolved first because both the field lookup and the regional settings
            // depend on it.
            var targetList = await listOperationProvider.GetListInformationAsync(folderUrl).ConfigureAwait(false);

            // The field lookup and the regional-settings lookup on the list's parent web are
            // started together and awaited one after the other.
            var fieldsInformationTask = fieldInformationProvider.GetFieldInformationAsync(targetList);
            var regionalSettingsTask = regionalSettingsProvider.GetRegionalSettingsAsync(targetList.ParentWebUrl);

            var fields = await fieldsInformationTask.ConfigureAwait(false);
            // Fields are indexed by InternalName; two fields with the same internal name would
            // make ToDictionary throw.
            var fieldsDictionary = fields.ToDictionary(f => f.InternalName);

            var regionalSettings = await regionalSettingsTask.ConfigureAwait(false);

            // The actual value conversion is delegated to UpdateValuesGenerator, which receives
            // the client provider, the list, the field map, the regional settings and the raw
            // metadata.
            return await UpdateValuesGenerator.GenerateUpdateValuesAsync(clientProvider, targetList, fieldsDictionary, regionalSettings, metadata).ConfigureAwait(false);
        }

        /// <summary>
        /// Executes an upload
        /// </summary>
        /// <param name="webUrl">Escaped or unescaped full url to the web.</param>
        /// <param name="folderUrl">Escaped or unescaped full url to the folder.</param>
        /// <param name="logger"></param>
        /// <returns></returns>
        [NotNull]
        private async Task<(UploadFileResult UploadFileResult, ItemInformation? ItemInformation)> UploadInternalAsync([NotNull] string webUrl, [NotNull] string folderUrl, [NotNull] string fileName, bool overWrite, [NotNull] byte[] data, string? requestDigest, bool expandListItem, ILogger? logger = null, IProgress<FileProgressInformation>? progress = null)
        {
            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            logger ??= LoggingTools.NullLoggerInstance;

            // A null data array counts as length 0 for the size checks below.
            logger.Log($"Sending document '{fileName}' to {folderUrl} || web: {webUrl}");
            var dataLength = data?.Length ?? 0;

            if (dataLength > MAX_FILE_SIZE)
                throw new FileTooLargeException(UrlTools.CombineUrls(folderUrl, fileName), dataLength, 262144000L);

            // The size decides the transport. For example, 52,428,800 bytes go through one POST,
            // while 52,428,801 bytes go through the chunked session.
            if (dataLength <= CHUNKING_LIMIT)
            {
                return await UploadSinglePartAsync(webUrl, folderUrl, fileName, overWrite, data, requestDigest, expandListItem, logger, progress).ConfigureAwait(false);
            }

            // The progress reporter is not forwarded, so chunked uploads report no progress.
            return await UploadMultiPartAsync(webUrl, folderUrl, fileName, overWrite, data, requestDigest, expandListItem, logger).ConfigureAwait(false);
        }

        /// <param name="webUrl">Escaped or unescaped full url to the web.</param>
        /// <param name="folderUrl">Escaped or unescaped full url to the folder.</param>
        private async Task<(UploadFileResult UploadFileResult, ItemInformation ItemInformation)> UploadMultiPartAsync(
            string webUrl, string folderUrl, string fileName, bool overWrite, byte[] data, string? requestDigest, bool expandListItem, ILogger logger)
        {
            // One client and one random upload ID serve the whole session, and every start,
            // continue, finish and cancel request repeats that ID.
            using var client = await _clientProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false);
            var uploadId = Guid.NewGuid();
            // The final request may carry up to 50 MiB, so trailing 10 MiB chunks are folded into
            // it. Example, 55 MiB: lastChunkSize is 5 MiB, chunksToSkip is (50 - 5) / 10 = 4, and
            // numberOfChunks is ceil(5.5) = 6, minus 4 = 2. One 10 MiB chunk is sent and
            // finishUpload carries 45 MiB. With exactly 60 MiB nothing is skipped: five 10 MiB
            // chunks go out and the last 10 MiB finish the session.
            var lastChunkSize = (data.Length % CHUNK_SIZE);
            var chunksToSkip = lastChunkSize == 0 ? 0 : (MAX_LAST_CHUNK_SIZE - lastChunkSize) / CHUNK_SIZE;
            var numberOfChunks = (int) Math.Ceiling((double) data.Length / CHUNK_SIZE);
            numberOfChunks -= chunksToSkip;
            // Starts as true so that a failure before EnsureFileExistAsync has answered never
            // deletes anything. It turns false only when this upload created the empty file
            // itself.
            var didFileExist = true;

            // The loop sends every chunk except the final piece. Only data above 50 MiB reaches
            // this method, which leaves numberOfChunks at 2 or more, so the first iteration, which
            // opens the session, always runs.
            for (var chunkIndex = 0; chunkIndex < numberOfChunks - 1; chunkIndex++)
            {
                // Offsets are chunk index times CHUNK_SIZE; the third chunk (index 2) starts at
                // 20,971,520. Each chunk is copied into a fresh 10 MiB buffer.
                var fileOffset = chunkIndex * CHUNK_SIZE;
                var chunkData = new byte[CHUNK_SIZE];

                Buffer.BlockCopy(data, fileOffset, chunkData, 0, CHUNK_SIZE);

                try
                {
                    // On the first chunk the target file is created or confirmed before
                    // startUpload opens the session. Every later chunk goes through continueUpload
                    // with its offset.
                    if (chunkIndex == 0)
                    {
                        didFileExist = await EnsureFileExistAsync(client, webUrl, folderUrl, fileName, overWrite, requestDigest);
                        await StartUploadAsync(client, webUrl, folderUrl, fileName, chunkData, requestDigest, uploadId).ConfigureAwait(false);
                    }
                    else
                    {
                        await ContinueUploadAsync(client, webUrl, folderUrl, fileName, chunkData, requestDigest, fileOffset, uploadId).ConfigureAwait(false);
                    }
                }
                catch (Exception ex)
                {
                    // Chunk numbers in the log are 1-based, so index 0 is logged as chunk 1.
                    logger.Log($"Error uploading chunk {chunkIndex + 1} of {fileName}: {ex.Message}", Severity.Error);
                    // Any failure cancels the session. CancelUploadAsync throws on status errors,
                    // and such an exception leaves this method instead of the failed result.
                    await CancelUploadAsync(client, webUrl, folderUrl, fileName, requestDigest, uploadId).ConfigureAwait(false);

                    // Only a file created by this upload is removed. Example: if
                    // EnsureFileExistAsync returned false and startUpload then failed, the empty
                    // file is deleted. If the existence step itself threw, the flag is still true
                    // and nothing is deleted.
                    if (!didFileExist)
                    {
                        await TryDeleteFileAsync(logger, webUrl, folderUrl, fileName).ConfigureAwait(false);
                    }

                    // Chunk failures are returned as a failed UploadFileResult with no item, not
                    // thrown.
                    return (new UploadFileResult(ex), null);
                }
            }

            // The final piece starts right after the last full chunk sent. For 55 MiB that is (2 -
            // 1) * 10,485,760 = 10,485,760, leaving 47,185,920 bytes.
            var remainingFileOffset = ((numberOfChunks - 1) * CHUNK_SIZE);
            byte[] remainingChunkData;
            try
            {
                var remainingByteCount = (data.Length - remainingFileOffset);
                remainingChunkData = new byte[remainingByteCount];
                Buffer.BlockCopy(data, remainingFileOffset, remainingChunkData, 0, remainingByteCount);

                // finishUpload sends the remaining bytes and yields the upload result and, when
                // expanded, the list item.
                return await FinishUploadAsync(client, webUrl, folderUrl, fileName, remainingChunkData, requestDigest, expandListItem, remainingFileOffset, uploadId)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The finish step gets the same cleanup: cancel the session, then delete the file
                // if this upload created it. This catch also receives the plain Exception
                // FinishUploadAsync throws for an empty response.
                logger.Log($"Error finising upload of {fileName}: {ex.Message}", Severity.Error);
                await CancelUploadAsync(client, webUrl, folderUrl, fileName, requestDigest, uploadId).ConfigureAwait(false);

                if (!didFileExist)
                {
                    await TryDeleteFileAsync(logger, webUrl, folderUrl, fileName).ConfigureAwait(false);
                }

                return (new UploadFileResult(ex), null);
            }
        }

        /// <inheritdoc cref="RenameFileAsync(string,string,ILogger?)"/>
        [NotNull]
        [ItemNotNull]
        public Task<FileInformation> RenameFileAsync([NotNull] FileInformation fileInformation, [NotNull] string newName, ILogger? logger = null)
        {
            // Both arguments are checked before delegating with the file's server-relative URL.
            Guard.IsNotNull(fileInformation, nameof(fileInformation));
            Guard.IsNotNullOrWhiteSpace(newName, nameof(newName));

            return RenameFileAsync(fileInformation.ServerRelativeUrl, newName, logger);
        }

        /// <remarks>
        /// The old url will not be redirected.
        /// Make sure to only put a new file name here!
        /// This function will not sanitize the new file name!
        /// </remarks>
        /// <exception cref="Cytefen.Restful.Shenanigans.Information.Folder.IllegalFileOrFolderNameException">If <paramref name="newName"/> is illegal for SharePoint.</exception>
        /// <exception cref="Cytefen.Restful.Shenanigans.Information.Folder.CannotRenameFolderException">If <paramref name="unescapedFileUrl"/> points to a root folder of a drive (hence, it is not a file or folder itself).</exception>
        /// <exception cref="Cytefen.Restful.Shenanigans.Exceptions.FileOrFolderPathTooLongException">If the resulting server relative path is too long.</exception>
        /// <exception cref="Cytefen.Restful.Shenanigans.Exceptions.FileAlreadyExistsException">If a file with the same name already exists in the destination folder.</exception>
        /// <exception cref="FileNotFoundException">If a file or folder with the given name does not exist in this <see cref="FolderInformation.FullFolderUrl"/> on the webapp.</exception>
        [NotNull]
        [ItemNotNull]
        public async Task<FileInformation> RenameFileAsync([NotNull] string unescapedFileUrl, [NotNull] string newName, ILogger? logger = null)
        {
            Guard.IsNotNullOrWhiteSpace(unescapedFileUrl, nameof(unescapedFileUrl));
            Guard.IsNotNullOrWhiteSpace(newName, nameof(newName));

            // Legality is checked before any request. The name is used as given, without
            // sanitizing.
            if (!SharePointOnlineFileFolderNameSanitation.IsNameLegal(newName))
                throw new IllegalFileOrFolderNameException(newName);

            // The input is reduced to a host-relative URL without query string. It serves as the
            // source path, the context-lookup URL and the value in the too-long error.
            var currentFileUrl = new CytefenUrl(unescapedFileUrl).GetHostRelativeUrl().GetUrlWithoutQueryString();

            // When Folders is null the lifted comparison yields false and no exception is thrown;
            // only an empty folder list is rejected.
            if (currentFileUrl.Folders?.Count <= 0)
                throw new CannotRenameFolderException($"{currentFileUrl} does not end in a folder that can be renamed");

            // RestfulUrlTools derives the target path from the current host-relative path and
            // newName. The result is reused for the request, the already-exists error and the
            // final lookup.
            var targetFileUrl = RestfulUrlTools.ReplaceEverythingAfterLastSlash((string) currentFileUrl, newName);

            var contextInformation = await _contextInformationProvider.GetContextInformationAsync((string) currentFileUrl, logger).ConfigureAwait(false);
            var webUrl = contextInformation.WebFullUrl;

            string requestUrl;
            var supportsResourcePaths = (await _clientProvider.GetCapabilitiesAsync().ConfigureAwait(false)).SupportsResourcePaths;

            if (supportsResourcePaths)
            {
                // The resource-path branch uses MoveToUsingPath, with both paths encoded as
                // decodedUrl values and bound to @u and @t.
                var currentFileServerRelativeEncoded = RestfulUrlTools.EncodeValueForRestDecodedUrlParameter(currentFileUrl.ToString());
                var targetFileUrlEncoded = RestfulUrlTools.EncodeValueForRestDecodedUrlParameter(targetFileUrl);

                requestUrl = UrlTools.CombineUrls(webUrl, "_api/web/GetFileByServerRelativePath(decodedUrl=@u)/MoveToUsingPath(decodedUrl=@t)" + "?" + $"@u='{currentFileServerRelativeEncoded}'&@t='{targetFileUrlEncoded}'");
            }
            else
            {
                // The legacy branch uses MoveTo. Both paths are escaped with EscapeUriString and
                // then encoded as REST string literals.
                var currentFileServerRelativeEncoded = currentFileUrl.ToString();
                currentFileServerRelativeEncoded = Uri.EscapeUriString(currentFileServerRelativeEncoded);
                currentFileServerRelativeEncoded = RestfulUrlTools.EncodeValueForRestStringParameter(currentFileServerRelativeEncoded);

                var targetFileUrlEncoded = targetFileUrl;
                targetFileUrlEncoded = Uri.EscapeUriString(targetFileUrlEncoded);
                targetFileUrlEncoded = RestfulUrlTools.EncodeValueForRestStringParameter(targetFileUrlEncoded);

                requestUrl = UrlTools.CombineUrls(webUrl, "_api/web/GetFileByServerRelativeUrl(@u)/MoveTo(@t)" + "?" + $"@u='{currentFileServerRelativeEncoded}'&@t='{targetFileUrlEncoded}'");
            }

            // Only the form digest header is set here; unlike delete and recycle, there is no
            // X-HTTP-Method or IF-Match header.
            using var request = new HttpRequestMessage(HttpMethod.Post, requestUrl);
            request.Headers.Add("X-RequestDigest", contextInformation.FormDigestValue);

            using var client = await _clientProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false);
            try
            {
                // Sent straight through the client, not through the virtual SendAsync, so an
                // override of that method does not see renames.
                using var _ = await client.SendAsync(request).ConfigureAwait(false);
            }
            catch (HttpClients.Exceptions.HttpRequestExceptionWithCode httpRequestException)
            {
                // The error body is parsed for a SharePoint error code. Two codes map to specific
                // exceptions; a null parse result or any other code rethrows the original
                // exception.
                var sharePointError = SharePointResponseCodeAndErrorMessage.ParseFromErrorResponseMessage(httpRequestException.ResponseBody);
                if (sharePointError != null)
                {
                    switch (sharePointError.Code)
                    {
                        // The first code is reported as FileOrFolderPathTooLongException against
                        // the current path, and the second as FileAlreadyExistsException against
                        // the target path.
                        case -2146232832:
                            throw new FileOrFolderPathTooLongException((string) currentFileUrl, httpRequestException.Message, httpRequestException);
                        case -2130575257:
                            throw new FileAlreadyExistsException(targetFileUrl, httpRequestException.Message, httpRequestException);
                    }
                }

                throw;
            }

            // After the move, the file is read again from its new path. This costs another context
            // lookup, capability check and request.
            return await GetFileInformationAsync(targetFileUrl, logger).ConfigureAwait(false);
        }

        /// <summary>
        /// Best-effort cleanup: every exception is caught and logged at error severity, so callers
        /// never see a failure from this method.
        /// </summary>
        public virtual async Task TryDeleteFileAsync(ILogger logger, string webUrl, string folderUrl, string fileName)
        {
            try
            {
                logger.Log($"Deleting partially uploaded file: {fileName}", Severity.Info);
                var webUrlCytefen = new CytefenUrl(webUrl);
                // The absolute URL is built by concatenating the web URL's FullHost with
                // folderUrl, a slash and the file name. The lookup supplies a FileInformation, so
                // the delete carries the file's current ETag.
                var uploadedFileInformation = await GetFileInformationAsync(webUrlCytefen.FullHost + folderUrl + "/" + fileName, logger).ConfigureAwait(false);
                // Deleting via FileInformation goes through the attachment check and the IF-Match
                // header of DeleteFileAsync.
                await DeleteFileAsync(uploadedFileInformation, logger).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.Log($"Error deleting partially uploaded file - {fileName}: {ex.Message}", Severity.Error);
            }
        }

        /// <param name="webUrl">Escaped or unescaped full url to the web.</param>
        /// <param name="folderUrl">Escaped or unescaped full url to the folder.</param>
        private async Task<(UploadFileResult UploadFileResult, ItemInformation ItemInformation)> UploadSinglePartAsync([NotNull] string webUrl, [NotNull] string folderUrl, [NotNull] string fileName, bool overWrite, [NotNull] byte[] data, string? requestDigest, bool expandListItem, ILogger? logger = null, IProgress<FileProgressInformation>? progress = null)
        {
            if (data?.Length > 262144000)
                throw new FileTooLargeException(UrlTools.CombineUrls(folderUrl, fileName), data.Length, 262144000L);

            // ReSharper disable once ConditionIsAlwaysTrueOrFalse
            logger ??= LoggingTools.NullLoggerInstance;
            logger.Log("Sending document '" + fileName + "' to " + folderUrl + " || web: " + webUrl);

            // hostRelativeFileUrl holds the folder's host-relative URL; it becomes the @fu value,
            // or the folder looked up when the URL is too long.
            var folderCytefenUrl = new CytefenUrl(folderUrl);
            var hostRelativeFileUrl = folderCytefenUrl.GetHostRelativeUrl();
            using var client = await _clientProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false);


            // One capability check decides selectors and encodings together, so path and URL forms
            // are never mixed in one request.
            var supportsResourcePaths = await _clientProvider.SupportsPathsAsync();
            var getFolderByString = supportsResourcePaths ? GetFolderByServerRelativePathQueryPart : GetFolderByServerRelativeUrlQueryPart;
            var addFileByPathString = supportsResourcePaths ? AddFileByPathQueryPart : AddFileByUrlQueryPart;
            var fileNameEncoded = supportsResourcePaths ? RestfulUrlTools.EncodeValueForRestDecodedUrlParameter(fileName) : RestfulUrlTools.EncodeValueForRestStringParameter(fileName);
            var hostRelativeFileUrlEncoded = supportsResourcePaths ? RestfulUrlTools.EncodeValueForRestDecodedUrlParameter((string) hostRelativeFileUrl) : RestfulUrlTools.EncodeValueForRestStringParameter((string) hostRelativeFileUrl);

            // With resource paths, the result has the shape
            // {web}/_api/web/getFolderByServerRelativePath(decodedurl=@fu)/Files/addUsingPath(overwrite=@o,decodedurl=@fn)?@fn='{name}'&@fu='{folder}'&@o=false.
            // ToLower turns bool's True or False into true or false.
            var endpointUri = webUrl + "/_api/web/" + getFolderByString + "/Files/" + addFileByPathString;
            var suffix = "?@fn='" + fileNameEncoded + "'" + "&@fu='" + hostRelativeFileUrlEncoded + "'" + "&@o=" + overWrite.ToString().ToLower();
            endpointUri += suffix;

            // Long URLs switch to addressing the folder by its UniqueId. The length is measured
            // after HttpUtility.UrlEncode, where each '/' becomes %2F and counts as three
            // characters. If the folder lookup yields no ID, the path-based URL is kept.
            if (HttpUtility.UrlEncode(endpointUri).Length > 800)
            {
                //Get target folder
                var targetFolderInformation = await FolderOperationProvider.GetOrCreateFolderInformationProviderForAzureContextProvider(_clientProvider)
                    .GetFolderInformationAsync((string) hostRelativeFileUrl).ConfigureAwait(false);

                var sid = targetFolderInformation?.UniqueId.ToString();

                if (!string.IsNullOrWhiteSpace(sid))
                {
                    // The ID form drops @fu entirely, keeping only the file-name and overwrite
                    // aliases.
                    endpointUri = webUrl + "/_api/web/" + "getFolderById('" + sid + "')" + "/Files/" + addFileByPathString;
                    endpointUri += "?@fn='" + fileNameEncoded + "'" + "&@o=" + overWrite.ToString().ToLower();
                }
            }

            // Both URL forms already contain '?', so the expand option is joined with '&'.
            if (expandListItem)
            {
                endpointUri += "&$Expand=ListItemAllFields";
            }

            // The whole byte array is the request body; its content type is set from
            // RequestJsonHelper.VerboseJsonHeaderValue.
            using var httpContent = new ByteArrayContent(data);

            httpContent.Headers.ContentType = RequestJsonHelper.VerboseJsonHeaderValue;
            using var request = new HttpRequestMessage(HttpMethod.Post, endpointUri);
            request.Content = httpContent;

            // A 15-minute per-request timeout, compared with 3 minutes for finishUpload and 1
            // minute for the empty-file add.
            request.SetTimeout(TimeSpan.FromMinutes(15));
            request.Headers.Add("X-RequestDigest", requestDigest);
            request.Headers.Add("X-HTTP-Method", "POST");

            // Upload progress events are mapped to FileProgressInformation carrying percentage,
            // bytes transferred and total bytes.
            if (progress != null)
            {
                request.AddUploadProgressCallback(p => progress.Report(new FileProgressInformation(p.ProgressPercentage, p.BytesTransferred, p.TotalBytes)));
            }

            try
            {
                using var response = await client.SendAsync(request).ConfigureAwait(false);
                var responseElement = await response.Content.ReadAsXElementAsync().ConfigureAwait(false);
                // The response is read as XML, and UploadFileResult.Parse builds the result from
                // that element.
                var uploadFileResult = UploadFileResult.Parse(responseElement);

                //Try retrieve the attached ListItemAllFields.
                var entryElement = responseElement.Elements(FileInformation.RestXmlFactory.XmlNames.Link)
                    .FirstOrDefault(lnk => lnk.GetAttributeValueAsString("title") == "ListItemAllFields")?
                    .Element(FileInformation.RestXmlFactory.XmlNames.Inline)?
                    .Element(FileInformation.RestXmlFactory.XmlNames.Entry);

                // The item comes from the link titled ListItemAllFields, its inline element and
                // that element's entry. Without that link the item stays null.
                ItemInformationWithMetadata? itemInformationWithMetadata = null;
                if (entryElement != null)
                {
                    itemInformationWithMetadata = ItemInformationWithMetadata.RestXmlFactory.Create(entryElement);
                }

                return (uploadFileResult, itemInformationWithMetadata);
            }
            catch (HttpClients.Exceptions.HttpRequestExceptionWithCode httpRequestException)
            {
                // Error mapping sits inside a catch-all, so a failure while parsing the body falls
                // back to the generic result wrapping the original exception.
                try
                {
                    var sharePointError = SharePointResponseCodeAndErrorMessage.ParseFromErrorResponseMessage(httpRequestException.ResponseBody);
                    if (sharePointError != null)
                    {
                        switch (sharePointError.Code)
                        {
                            // Each recognised code becomes a typed exception inside a failed
                            // UploadFileResult, all reported against the folder URL combined with
                            // the file name.
                            case -2130575257:
                                return (new UploadFileResult(new FileAlreadyExistsException(UrlTools.CombineUrls(folderUrl, fileName), sharePointError.Message, httpRequestException)), null);
                            case -2147024893:
                                return (new UploadFileResult(new FolderNotFoundException(UrlTools.CombineUrls(folderUrl, fileName), sharePointError.Message, httpRequestException)), null);
                            case -2147018894:
                                return (new UploadFileResult(new FileLockException(UrlTools.CombineUrls(folderUrl, fileName), sharePointError.Message, httpRequestException)), null);
                            case -2147024891:
                                return (new UploadFileResult(new ForbiddenException(UrlTools.CombineUrls(folderUrl, fileName), sharePointError.Message, httpRequestException)), null);
                            default:
                                // Unrecognised codes are checked for the text
                                // System.IO.PathTooLongException in the message. Any other code
                                // falls through to the generic result.
                                if (sharePointError.Message.Contains("System.IO.PathTooLongException"))
                                {
                                    return (new UploadFileResult(
                                        new FileOrFolderPathTooLongException(
                                            UrlTools.CombineUrls(folderUrl, fileName),
                                            sharePointError.Message,
                                            httpRequestException)), null);
                                }

                                break;
                        }
                    }
                }
                catch
                {
                    // ignore
                }

                // Only HttpRequestExceptionWithCode is turned into a result; other exception types
                // propagate to the caller.
                return (new UploadFileResult(httpRequestException), null);
            }
        }

        /// <param name="client"></param>
        /// <param name="webUrl">Escaped or unescaped full url to the web.</param>
        /// <param name="folderUrl">Escaped or unescaped full url to the folder.</param>
        private async Task StartUploadAsync(CytefenHttpClient client, string webUrl, string folderUrl, string fileName, byte[] chunkData, string? requestDigest, Guid uploadId)
        {
            var folderCytefenUrl = new CytefenUrl(folderUrl);
            // This is the folder's host-relative URL. It is joined with the file name by '/'
            // inside @fu, with each part encoded separately.
            var hostRelativeFolderUrl = folderCytefenUrl.GetHostRelativeUrl();

            var supportPaths = await _clientProvider.SupportsPathsAsync();
            var getFileBy = supportPaths ? GetFileByServerRelativePathQueryPart : GetFileByServerRelativeUrlQueryPart;
            var fileNameEncoded = supportPaths ? RestfulUrlTools.EncodeValueForRestDecodedUrlParameter(fileName) : RestfulUrlTools.EncodeValueForRestStringParameter(fileName);
            var hostRelativeFolderUrlEncoded = supportPaths ? RestfulUrlTools.EncodeValueForRestDecodedUrlParameter((string) hostRelativeFolderUrl) : RestfulUrlTools.EncodeValueForRestStringParameter((string) hostRelativeFolderUrl);

            // The upload ID is written into the URL as guid'{id}'; every later session request
            // must use the same ID.
            var endpointUri = $"{webUrl}/_api/web/{getFileBy}/startUpload(uploadId=guid'{uploadId}')"
                              + $"?@fu='{hostRelativeFolderUrlEncoded}/{fileNameEncoded}'";

            // The first chunk is the body. No timeout is set here, unlike on the finish request.
            using var httpContent = new ByteArrayContent(chunkData);
            using var request = new HttpRequestMessage(HttpMethod.Post, endpointUri);
            request.Content = httpContent;
            request.Headers.Add("X-RequestDigest", requestDigest);
            request.Headers.Add("X-HTTP-Method", "POST");

            try
            {
                using var _ = await client.SendAsync(request).ConfigureAwait(false);
            }
            catch (HttpClients.Exceptions.HttpRequestExceptionWithCode requestException)
            {
                // Status errors are wrapped in ChunkedUploadException with the original as inner
                // exception; UploadMultiPartAsync's general handler catches it.
                throw new ChunkedUploadException($"Error starting the upload of '{fileName}': {requestException.Message}", requestException);
            }
        }

        /// <param name="webUrl">Escaped or unescaped full url to the web.</param>
        /// <param name="folderUrl">Escaped or unescaped full url to the folder.</param>
        public virtual async Task CancelUploadAsync(CytefenHttpClient client, string webUrl, string folderUrl, string fileName, string requestDigest, Guid uploadId)
        {
            // Cancels the session by its upload ID, with no body. It throws ChunkedUploadException
            // on status errors, which UploadMultiPartAsync does not catch because it calls this
            // from inside its own catch blocks.
            var folderCytefenUrl = new CytefenUrl(folderUrl);
            var hostRelativeFolderUrl = folderCytefenUrl.GetHostRelativeUrl();

            var supportPaths = await _clientProvider.SupportsPathsAsync();
            var getFileBy = supportPaths ? GetFileByServerRelativePathQueryPart : GetFileByServerRelativeUrlQueryPart;
            var fileNameEncoded = supportPaths ? RestfulUrlTools.EncodeValueForRestDecodedUrlParameter(fileName) : RestfulUrlTools.EncodeValueForRestStringParameter(fileName);
            var hostRelativeFolderUrlEncoded = supportPaths ? RestfulUrlTools.EncodeValueForRestDecodedUrlParameter((string) hostRelativeFolderUrl) : RestfulUrlTools.EncodeValueForRestStringParameter((string) hostRelativeFolderUrl);

            var endpointUri = $"{webUrl}/_api/web/{getFileBy}/cancelUpload(uploadId=guid'{uploadId}')"
                              + $"?@fu='{hostRelativeFolderUrlEncoded}/{fileNameEncoded}'";

            using var request = new HttpRequestMessage(HttpMethod.Post, endpointUri);
            request.Headers.Add("X-RequestDigest", requestDigest);
            request.Headers.Add("X-HTTP-Method", "POST");

            try
            {
                using var _ = await client.SendAsync(request).ConfigureAwait(false);
            }
            catch (HttpClients.Exceptions.HttpRequestExceptionWithCode requestException)
            {
                throw new ChunkedUploadException($"Error canceling the upload of '{fileName}': {requestException.Message}", requestException);
            }
        }

        /// <param name="client"></param>
        /// <param name="webUrl">Escaped or unescaped full url to the web.</param>
        /// <param name="folderUrl">Escaped or unescaped full url to the folder.</param>
        public virtual async Task<bool> EnsureFileExistAsync(CytefenHttpClient client, string webUrl, string folderUrl, string fileName, bool overWrite, string? requestDigest)
        {
            // Returns true when the file already exists and may be overwritten, so the caller will
            // not delete it during cleanup. Without overwrite, the add below is refused by the server.
            if (overWrite && await FileExistsAsync(client, webUrl, folderUrl, fileName))
                return true;
                
            // Creates an empty file through Files/add, with the name and overwrite flag written
            // directly into the parentheses. Only @fu is bound from the query string.
            var folderCytefenUrl = new CytefenUrl(folderUrl);
            var hostRelativeFolderUrl = folderCytefenUrl.GetHostRelativeUrl();

            var supportPaths = await _clientProvider.SupportsPathsAsync();
            var getFolderByString = supportPaths ? GetFolderByServerRelativePathQueryPart : GetFolderByServerRelativeUrlQueryPart;
            var fileNameEncoded = supportPaths ? RestfulUrlTools.EncodeValueForRestDecodedUrlParameter(fileName) : RestfulUrlTools.EncodeValueForRestStringParameter(fileName);
            var hostRelativeFolderUrlEncoded = supportPaths ? RestfulUrlTools.EncodeValueForRestDecodedUrlParameter((string) hostRelativeFolderUrl) : RestfulUrlTools.EncodeValueForRestStringParameter((string) hostRelativeFolderUrl);

            var endpointUri = $"{webUrl}/_api/web/{getFolderByString}/Files/add(url='{fileNameEncoded}', overwrite={overWrite.ToString().ToLower()})" + $"?@fu='{hostRelativeFolderUrlEncoded}'";

            // An empty MemoryStream body makes the created file zero bytes long; the upload
            // session then writes into that file.
            using var httpContent = new StreamContent(new MemoryStream());
            using var request = new HttpRequestMessage(HttpMethod.Post, endpointUri);
            request.Content = httpContent;

            // One-minute timeout for this empty-file request.
            request.SetTimeout(TimeSpan.FromMinutes(1));
            request.Headers.Add("X-RequestDigest", requestDigest);
            request.Headers.Add("X-HTTP-Method", "POST");

            try
            {
                using var _ = await SendAsync(client, request).ConfigureAwait(false);
                // Reaching this point means this call created the file, so false tells the caller
                // it may delete it if the upload fails.
                return false;
            }
            catch (HttpClients.Exceptions.HttpRequestExceptionWithCode requestException)
            {
                // A refused add, such as an existing file with overwrite false, becomes
                // EnsureFileExistsException. In UploadMultiPartAsync this is thrown before
                // didFileExist changes, so the existing file is kept.
                throw new EnsureFileExistsException($"Error ensuring the file '{fileName}' exists: {requestException.Message}", requestException);
            }
        }

        /// <inheritdoc cref="CytefenHttpClient.SendAsync(HttpRequestMessage)"/>
        public virtual Task<HttpResponseMessage> SendAsync(CytefenHttpClient client, HttpRequestMessage request)
        {
            // Delete, recycle, the empty-file add and the existence check go through this virtual
            // method. The session, rename and single-part requests call client.SendAsync directly,
            // so an override only sees those four kinds of request.
            return client.SendAsync(request);
        }

        /// <summary>
        /// Checks if a file exists
        /// </summary>
        /// <param name="targetFileAbsolutePath">Escaped or unescaped absolute url to the file.</param>
        /// <returns>Indicates whether a file exists</returns>
        [PureAttribute]
        [NotNull]
        public async Task<bool> FileExistsAsync([NotNull] string targetFileAbsolutePath)
        {
            // The path must be absolute, because the owning web is resolved from it through
            // ContextUrlsProvider.
            Guard.IsNotNullOrWhiteSpace(targetFileAbsolutePath, nameof(targetFileAbsolutePath));
            
            var ctxUrlInfo = await ContextUrlsProvider.GetOrCreateContextUrlsProviderForCytefenHttpClientProvider(_clientProvider)
                .GetContextWebInformationAsync(targetFileAbsolutePath).ConfigureAwait(false);
            var webUrl = ctxUrlInfo.WebFullUrl;
            var webHostUri = UrlTools.GetHostUrl(webUrl);
            // The path is split into its last segment and the rest, so a URL ending in a folder
            // name is checked as if that folder were a file.
            var fileName = UrlTools.GetFileOrLastFolder(targetFileAbsolutePath);
            var folderUrl = UrlTools.TrimFileOrLastFolder(targetFileAbsolutePath);

            // The client is requested for the host URL rather than the web URL, while the query is
            // still built from the web URL.
            var client = await _clientProvider.GetCytefenHttpClientAsync(webHostUri).ConfigureAwait(false);

            return await FileExistsAsync(client, webUrl, folderUrl, fileName);
        }

        /// <summary>
        /// Checks if a file exists
        /// </summary>
        /// <param name="client"></param>
        /// <param name="webUrl">Escaped or unescaped absolute url to the web.</param>
        /// <param name="folderUrl">Escaped or unescaped host-relative url.</param>
        /// <param name="fileName"></param>
        /// <returns>Indicates whether a file exists</returns>
        public virtual async Task<bool> FileExistsAsync(CytefenHttpClient client, string webUrl, string folderUrl, string fileName)
        {
            // @fu joins the folder's host-relative URL and the file name with '/'. The response
            // body is not read, so only the status matters.
            var folderCytefenUrl = new CytefenUrl(folderUrl);
            var hostRelativeFolderUrl = folderCytefenUrl.GetHostRelativeUrl();
            var supportPaths = await _clientProvider.SupportsPathsAsync();
            var getFileBy = supportPaths ? GetFileByServerRelativePathQueryPart : GetFileByServerRelativeUrlQueryPart;
            var fileNameEncoded = supportPaths ? RestfulUrlTools.EncodeValueForRestDecodedUrlParameter(fileName) : RestfulUrlTools.EncodeValueForRestStringParameter(fileName);
            var hostRelativeFolderUrlEncoded = supportPaths ? RestfulUrlTools.EncodeValueForRestDecodedUrlParameter((string) hostRelativeFolderUrl) : RestfulUrlTools.EncodeValueForRestStringParameter((string) hostRelativeFolderUrl);

            var endpointUri = webUrl + "/_api/web/" + getFileBy + "?$select=none" + "&@fu='" + hostRelativeFolderUrlEncoded + "/" + fileNameEncoded + "'";

            using var request = new HttpRequestMessage(HttpMethod.Get, endpointUri);
            // 15-second timeout. The X-HTTP-Method header repeats the GET method of the request.
            request.SetTimeout(TimeSpan.FromSeconds(15));
            request.Headers.Add("X-HTTP-Method", "GET");

            try
            {
                using var httpResponse = await SendAsync(client, request).ConfigureAwait(false);
                // A 404 means false whether it comes back as a response or as
                // HttpRequestExceptionWithCode. Any other response returned without exception
                // counts as existing, and other status errors are rethrown.
                if (httpResponse.StatusCode == HttpStatusCode.NotFound)
                {
                    return false;
                }

                return true;
            }
            catch (HttpClients.Exceptions.HttpRequestExceptionWithCode httpRequestException)
            {
                if (httpRequestException.StatusCode == 404)
                {
                    return false;
                }

                throw;
            }
        }

        /// <summary>
        /// Uploads the chunk and continues with the current, open HTTPS upload session under the provided upload ID
        /// </summary>
        public virtual async Task ContinueUploadAsync(CytefenHttpClient client, string webUrl, string folderUrl, string fileName,
            byte[] chunkData, string? requestDigest, long fileOffset, Guid uploadId)
        {
            var folderCytefenUrl = new CytefenUrl(folderUrl);
            var hostRelativeFolderUrl = folderCytefenUrl.GetHostRelativeUrl();

            var supportsPaths = await _clientProvider.SupportsPathsAsync();
            var getFileBy = supportsPaths ? GetFileByServerRelativePathQueryPart : GetFileByServerRelativeUrlQueryPart;
            var fileNameEncoded = supportsPaths ? RestfulUrlTools.EncodeValueForRestDecodedUrlParameter(fileName) : RestfulUrlTools.EncodeValueForRestStringParameter(fileName);
            var hostRelativeFolderUrlEncoded = supportsPaths ? RestfulUrlTools.EncodeValueForRestDecodedUrlParameter((string) hostRelativeFolderUrl) : RestfulUrlTools.EncodeValueForRestStringParameter((string) hostRelativeFolderUrl);

            // fileOffset is the chunk's byte position in the file, sent with the upload ID, e.g.
            // 10,485,760 for the second chunk.
            var endpointUri = $"{webUrl}/_api/web/{getFileBy}/continueUpload(uploadId=guid'{uploadId}', fileOffset={fileOffset})" + $"?@fu='{hostRelativeFolderUrlEncoded}/{fileNameEncoded}'";

            // The chunk is the body. No timeout is set on this request.
            using var httpContent = new ByteArrayContent(chunkData);
            using var request = new HttpRequestMessage(HttpMethod.Post, endpointUri);
            request.Content = httpContent;
            request.Headers.Add("X-RequestDigest", requestDigest);
            request.Headers.Add("X-HTTP-Method", "POST");

            try
            {
                using var _ = await client.SendAsync(request).ConfigureAwait(false);
            }
            catch (HttpClients.Exceptions.HttpRequestExceptionWithCode requestException)
            {
                // Status errors become ChunkedUploadException with the original as inner
                // exception, triggering cancel and cleanup in UploadMultiPartAsync.
                throw new ChunkedUploadException($"Error continuing the upload of '{fileName}': {requestException.Message}", requestException);
            }
        }

        /// <summary>
        /// Finishes the upload session
        /// </summary>
        private async Task<(UploadFileResult UploadFileResult, ItemInformation ItemInformation)> FinishUploadAsync(CytefenHttpClient client, string webUrl, string folderUrl,
            string fileName, byte[] chunkData, string? requestDigest, bool expandListItem, long startOffset, Guid uploadId)
        {
            // startOffset is where the remaining bytes begin, e.g. 10,485,760 for a 55 MiB file.
            var folderCytefenUrl = new CytefenUrl(folderUrl);
            var hostRelativeFolderUrl = folderCytefenUrl.GetHostRelativeUrl();

            var supportsPaths = await _clientProvider.SupportsPathsAsync();
            var getFileBy = supportsPaths ? GetFileByServerRelativePathQueryPart : GetFileByServerRelativeUrlQueryPart;
            var fileNameEncoded = supportsPaths ? RestfulUrlTools.EncodeValueForRestDecodedUrlParameter(fileName) : RestfulUrlTools.EncodeValueForRestStringParameter(fileName);
            var hostRelativeFolderUrlEncoded = supportsPaths ? RestfulUrlTools.EncodeValueForRestDecodedUrlParameter((string) hostRelativeFolderUrl) : RestfulUrlTools.EncodeValueForRestStringParameter((string) hostRelativeFolderUrl);

            // The expand option is added only when the caller asked for the list item; it is
            // joined with '&' after @fu.
            var expandStatement = expandListItem ? "&$expand=ListItemAllFields" : "";

            var endpointUri = $"{webUrl}/_api/web/{getFileBy}/finishUpload(uploadId=guid'{uploadId}', fileOffset={startOffset})"
                              + $"?@fu='{hostRelativeFolderUrlEncoded}/{fileNameEncoded}'{expandStatement}";

            using var httpContent = new ByteArrayContent(chunkData);
            using var request = new HttpRequestMessage(HttpMethod.Post, endpointUri);
            request.Content = httpContent;
            // Three-minute timeout for the closing request, which can carry up to 50 MiB.
            request.SetTimeout(TimeSpan.FromMinutes(3));
            request.Headers.Add("X-RequestDigest", requestDigest);
            request.Headers.Add("X-HTTP-Method", "POST");

            try
            {
                using var response = await client.SendAsync(request).ConfigureAwait(false);
                var responseElement = await response.Content.ReadAsXElementAsync().ConfigureAwait(false);
                // An empty response throws a plain Exception. The catch below does not handle it,
                // so it reaches UploadMultiPartAsync's cleanup handler.
                if (responseElement == null)
                {
                    throw new Exception(
                        "responseElement was null. The SharePoint REST client had no response content to the list item query. Query: " + endpointUri);
                }

                // Result parsing and list-item extraction work the same way as in
                // UploadSinglePartAsync.
                var uploadFileResult = UploadFileResult.Parse(responseElement);

                //Try retrieve the attached ListItemAllFields.
                var entryElement = responseElement.Elements(FileInformation.RestXmlFactory.XmlNames.Link)
                    .FirstOrDefault(lnk => lnk.GetAttributeValueAsString("title") == "ListItemAllFields")?
                    .Element(FileInformation.RestXmlFactory.XmlNames.Inline)?
                    .Element(FileInformation.RestXmlFactory.XmlNames.Entry);

                ItemInformationWithMetadata? itemInformationWithMetadata = null;
                if (entryElement != null)
                {
                    itemInformationWithMetadata = ItemInformationWithMetadata.RestXmlFactory.Create(entryElement);
                }

                return (uploadFileResult, itemInformationWithMetadata);
            }
            catch (HttpClients.Exceptions.HttpRequestExceptionWithCode requestException)
            {
                // Status errors are wrapped in ChunkedUploadException carrying the error message,
                // which leads to cancel and cleanup in UploadMultiPartAsync.
                throw new ChunkedUploadException($"Error finishing the upload of '{fileName}': {requestException.Message}");
            }
        }
    }
}
