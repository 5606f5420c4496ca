/*
 * Reads, downloads, adds and deletes SharePoint list item attachments over the REST API.
 * Operations that start from a list URL and item ID first resolve the web and list REST URLs, plus
 * a request digest for writes, through RequiredListInfoProvider. They then build an
 * AttachmentFiles query, take an HTTP client for the web from the client provider, and parse the
 * XML reply with Attachment.RestXmlFactory. Download and delete by Attachment work from that
 * attachment's ObjectRestUrl instead. Adding reports HTTP failures in an AddAttachmentResult
 * instead of throwing, which lets add-or-replace detect an existing attachment, delete it and add
 * again. Instances are cached per client provider for one day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.HttpClients.Exceptions;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.Capabilities;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.ErrorHandling;
using Cytefen.Restful.Shenanigans.Information.File;
using Cytefen.Restful.Shenanigans.Information.RequiredInfo;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Information.Attachment
{
    /// <summary>
    /// All collaborators are built in the constructor from the same client provider, and the
    /// methods only read them. Item IDs must be positive, and list URLs must be non-blank, wherever
    /// the methods take them.
    /// </summary>
    [PublicAPI]
    public class AttachmentOperationsProvider
    {
        /// <summary>
        /// This cache is static and keyed by the client provider object. Each entry lives one day
        /// from creation, whatever its use.
        /// </summary>
        [NotNull]
        // ReSharper disable once InconsistentNaming
        private static readonly IAppCache PerClientProviderOperationProviderCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        [NotNull]
        private readonly CytefenHttpClientProvider _clientProvider;

        [NotNull]
        private readonly RequiredListInfoProvider _requiredListOperationProvider;

        [NotNull]
        private readonly FileOperationProvider _fileOperationProvider;

        [NotNull]
        private readonly ContextInformationProvider _contextInformationProvider;

        /// <summary>
        /// Repeated calls with the same provider object return the cached instance. The trailing ??
        /// throw turns a null coming back from the cache into an InvalidOperationException naming
        /// the cache, so callers never receive null.
        /// </summary>
        [NotNull]
        public static AttachmentOperationsProvider GetOrCreateOperationProviderForClientProvider( CytefenHttpClientProvider clientProvider )
        {
            if (clientProvider is null)
            {
                throw new ArgumentNullException(nameof(clientProvider));
            }

            return PerClientProviderOperationProviderCache.GetOrAdd(clientProvider,
                                                                    ce =>
                                                                    {
                                                                        ce.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(1);
                                                                        return new AttachmentOperationsProvider(clientProvider);
                                                                    })
                ?? throw new InvalidOperationException($"{nameof(AttachmentOperationsProvider)}.{nameof(PerClientProviderOperationProviderCache)} returned null");
        }

        /// <summary>
        /// Each collaborator is obtained from its own factory using the same client provider.
        /// Building an instance directly, rather than through
        /// GetOrCreateOperationProviderForClientProvider, gives an instance that is not shared with
        /// other callers.
        /// </summary>
        public AttachmentOperationsProvider([NotNull] CytefenHttpClientProvider clientProvider)
        {
            _clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
            _contextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(_clientProvider);
            _requiredListOperationProvider = RequiredListInfoProvider.GetOrCreateRegionalSettingsProviderForClientProvider(_clientProvider);
            _fileOperationProvider = FileOperationProvider.GetOrCreateFileOperationProviderForClientProvider(clientProvider);
        }

        [NotNull]
        [ItemNotNull]
        public async Task<IReadOnlyList<Attachment>> GetAttachmentsAsync( [NotNull] string listUrl,
                                                                           int itemId,
                                                                           [CanBeNull] ILogger logger = null )
        {
            if (string.IsNullOrWhiteSpace( listUrl ))
            {
                throw new ArgumentNullException( nameof( listUrl ) );
            }

            // Zero and negative IDs throw ArgumentOutOfRangeException before any list lookup; 1 is
            // the smallest ID accepted.
            if (itemId <= 0)
            {
                throw new ArgumentOutOfRangeException( nameof( itemId ), itemId, "ItemId must be greater than 1" );
            }

            // A read needs only the web and list REST URLs. The other two tuple items are
            // discarded; AddAttachmentAsync uses the third as its request digest.
            var (webRestUrl, listRestUrl, _, _) = await _requiredListOperationProvider.GetRequiredListInformationAsync( listUrl, logger )
                                                                                       .ConfigureAwait( false );

            // Example: for itemId 12, the text Items(12)/AttachmentFiles is appended to the list
            // REST URL. The client below is requested for the web REST URL, not for the list URL.
            string queryUrl = UrlTools.CombineUrls( listRestUrl, $"Items({itemId})/AttachmentFiles" );

            XElement xElement;
            // The client is disposed as soon as the XML has been read. Turning the XML into
            // Attachment objects happens after the using block ends.
            using (var client = await _clientProvider.GetCytefenHttpClientAsync( webRestUrl ).ConfigureAwait( false ))
            {
                xElement = await client.GetXElementAsync( queryUrl ).ConfigureAwait( false );
            }

            return Attachment.RestXmlFactory.CreateAttachmentCollection( xElement );
        }

        [NotNull]
        [ItemNotNull]
        public async Task<Attachment> GetAttachmentAsync( [NotNull] string listUrl,
                                                          int itemId,
                                                          [NotNull] string attachmentName,
                                                          [CanBeNull] ILogger logger = null )
        {
            if (string.IsNullOrWhiteSpace( listUrl ))
            {
                throw new ArgumentNullException( nameof( listUrl ) );
            }

            if (itemId <= 0)
            {
                throw new ArgumentOutOfRangeException( nameof( itemId ), itemId, "ItemId must be greater than 1" );
            }

            var (webRestUrl, listRestUrl, _, _) = await _requiredListOperationProvider.GetRequiredListInformationAsync( listUrl, logger )
                                                                                       .ConfigureAwait( false );

            // The name is encoded, then placed in single quotes as the @n alias value rather than
            // in the path itself.
            string attachmentNameEncoded = RestfulUrlTools.EncodeValueForRestDecodedUrlParameter( attachmentName );

            string queryUrl =
                UrlTools.CombineUrls( listRestUrl, $"Items({itemId})/AttachmentFiles/GetByFileName(@n)?@n='{attachmentNameEncoded}'" );

            using (var client = await _clientProvider.GetCytefenHttpClientAsync( webRestUrl ).ConfigureAwait( false ))
            {
                try
                {
                    var attachmentXml = await client.GetXElementAsync( queryUrl )
                                                    .ConfigureAwait( false );
                    return Attachment.RestXmlFactory.CreateAttachmentInformation( attachmentXml );
                }
                catch (HttpRequestExceptionWithCode ex)
                {
                    var sharePointResponseAndCode = ex.GetSharePointResponseAndCode();
                    // Only this one SharePoint error code is mapped to
                    // AttachmentNotFoundException, which carries the list URL, item ID and
                    // caller's name. Any other coded HTTP failure is rethrown by throw; with its
                    // original stack.
                    if (sharePointResponseAndCode.Code == -2146233086)
                    {
                        throw new AttachmentNotFoundException( listUrl,
                                                               itemId,
                                                               attachmentName,
                                                               innerException: ex );
                    }

                    throw;
                }
            }
        }

        [NotNull]
        [ItemNotNull]
        public Task<byte[]> DownloadAttachmentAsync( [NotNull] Attachment attachment, [CanBeNull] ILogger logger = null )
        {
            if (attachment is null)
            {
                throw new ArgumentNullException( nameof( attachment ) );
            }

            return TryDownloadRestObjectValueAsync( _clientProvider, attachment, logger );
        }

        [NotNull]
        [ItemNotNull]
        private static async Task<byte[]> TryDownloadRestObjectValueAsync( CytefenHttpClientProvider clientProvider,
                                                                           IRestObject restObject,
                                                                           ILogger logger = null )
        {
            if (restObject is null)
            {
                throw new ArgumentNullException( nameof( restObject ) );
            }

            if (clientProvider is null)
            {
                throw new ArgumentNullException( nameof( clientProvider ) );
            }

            // An object without a REST URL throws RestObjectDoesNotHaveObjectRestUrlException
            // before any network call.
            string objectRestUrl = restObject.ObjectRestUrl ?? throw new RestObjectDoesNotHaveObjectRestUrlException( restObject );

            objectRestUrl = UrlTools.EnsureEndsWithSlash( objectRestUrl );
            // The trailing slash is added first, so the trim below works on a folder-style URL. If
            // the last folder is ListItemAllFields, that segment is dropped, and $value is
            // appended to the segment before it.
            objectRestUrl = TrimListItemsAllFieldsIfNeeded( objectRestUrl );

            string queryUrl = UrlTools.CombineUrls( objectRestUrl, "$value?binaryStringResponseBody=true" );

            // The web URL is recovered from the REST URL itself, so this static method needs no
            // list lookup. It works for any IRestObject that has a REST URL.
            string webUrl = RestfulUrlTools.GetWebUrlFromRestApiUrl( objectRestUrl );

            byte[] content;
            using (var client = await clientProvider.GetCytefenHttpClientAsync( webUrl ).ConfigureAwait( false ))
            {
                // The whole attachment is returned as a single byte array, so it is held in memory
                // at once.
                content = await client.GetByteArrayAsync( queryUrl )
                                      .ConfigureAwait( false );
            }

            return content;
        }

        [NotNull]
        private static string TrimListItemsAllFieldsIfNeeded( [NotNull] string url )
        {
            var cytefenUrl = new CytefenUrl( url );

            // The comparison ignores case, so listitemallfields also matches. Example: folders
            // ending [Items(3), ListItemAllFields] become [.., Items(3)], and the URL is rebuilt
            // from the shortened list.
            bool endsWithListItemAllFields = string.Equals( cytefenUrl.Folders.LastOrDefault(), "ListItemAllFields", StringComparison.InvariantCultureIgnoreCase );
            if (endsWithListItemAllFields)
            {
                //remove list item all fields
                cytefenUrl.Folders = cytefenUrl.Folders.Take( cytefenUrl.Folders.Count - 1 ).ToList();
                url = cytefenUrl.ToString();
            }

            return url;
        }

        [NotNull]
        [ItemNotNull]
        public async Task<AttachmentFileInformation> GetAttachmentFileInformationAsync( [NotNull] Attachment attachment )
        {
            if (attachment is null)
            {
                throw new ArgumentNullException( nameof( attachment ) );
            }

            var sharePointCapabilities = await _clientProvider.GetCapabilitiesAsync()
                                                              .ConfigureAwait( false );

            string fileUrl;
            // Chooses which Attachment property addresses the file: ServerRelativePath when the
            // server reports resource-path support, ServerRelativeUrl otherwise. Both branches
            // then do the same lookup and the same wrapping.
            if (sharePointCapabilities.SupportsResourcePaths)
            {
                fileUrl = attachment.ServerRelativePath;
                var fileInformation = await _fileOperationProvider.GetFileInformationAsync( fileUrl )
                                                                  .ConfigureAwait( false );
                return new AttachmentFileInformation( fileInformation );
            }

            fileUrl = attachment.ServerRelativeUrl;
            var fileInfo = await _fileOperationProvider.GetFileInformationAsync( fileUrl )
                                                       .ConfigureAwait( false );
            return new AttachmentFileInformation( fileInfo );
        }

        [NotNull]
        [ItemNotNull]
        public async Task<Objects.AddAttachmentResult> AddAttachmentAsync( [NotNull] string listUrl,
                                                                           int itemId,
                                                                           [NotNull] string attachmentName,
                                                                           [NotNull] byte[] attachmentData,
                                                                           [CanBeNull] ILogger logger = null )
        {
            if (string.IsNullOrWhiteSpace( listUrl ))
            {
                throw new ArgumentNullException( nameof( listUrl ) );
            }

            if (itemId <= 0)
            {
                throw new ArgumentOutOfRangeException( nameof( itemId ), itemId, "ItemId must be greater than 1" );
            }

            if (string.IsNullOrWhiteSpace( attachmentName ))
            {
                throw new ArgumentNullException( nameof( attachmentName ) );
            }

            if (attachmentData is null)
            {
                throw new ArgumentNullException( nameof( attachmentData ) );
            }

            // The size limit is checked locally, before any list lookup or request. A
            // 262144001-byte array throws FileTooLargeException with its length and the limit,
            // while a 262144000-byte array proceeds.
            if (attachmentData.Length > 262144000)
            {
                throw new FileTooLargeException( $"Attachment: {attachmentName}, targeting item: {itemId} in list: {listUrl}",
                                                 attachmentData.Length,
                                                 262144000L );
            }

            var (webRestUrl, listRestUrl, requestDigest, _) = await _requiredListOperationProvider.GetRequiredListInformationAsync( listUrl, logger )
                                                                                                  .ConfigureAwait( false );


            string queryUrl;
            bool supportsResourcePaths = (await _clientProvider.GetCapabilitiesAsync()
                                                               .ConfigureAwait( false )).SupportsResourcePaths;
            if (supportsResourcePaths)
            {
                // attachmentName is overwritten with its encoded form. The
                // FileAlreadyExistsException message below therefore shows the encoded name, not
                // the one the caller passed.
                attachmentName = RestfulUrlTools.EncodeValueForRestDecodedUrlParameter( attachmentName );
                queryUrl = UrlTools.CombineUrls( listRestUrl, $"Items({itemId})/AttachmentFiles/AddUsingPath(decodedurl=@a)?@a='{attachmentName}'" );
            }
            else
            {
                throw new NotImplementedException( "We'll need to replace Post with Put i think?" );
            }

            using (var httpContent = new ByteArrayContent( attachmentData ))
            {
                httpContent.Headers.ContentType = RequestJsonHelper.VerboseJsonHeaderValue;

                using (var request = new HttpRequestMessage( HttpMethod.Post, queryUrl )
                                     {
                                         Content = httpContent
                                     })
                {
                    // The upload gets a 15-minute timeout through SetTimeout. The digest from the
                    // list lookup goes in X-RequestDigest, alongside an X-HTTP-Method of POST.
                    request.SetTimeout( TimeSpan.FromMinutes( 15 ) );
                    request.Headers.Add( "X-RequestDigest", requestDigest );
                    request.Headers.Add( "X-HTTP-Method", "POST" );

                    try
                    {
                        using (var client = await _clientProvider.GetCytefenHttpClientAsync( webRestUrl ).ConfigureAwait( false ))
                        {
                            using (var response = await client.SendAsync( request ).ConfigureAwait( false ))
                            {
                                // The reply is parsed as XML into the new Attachment, and success
                                // is reported only after that parse.
                                var attachmentInformationXml = await response.Content.ReadAsXElementAsync().ConfigureAwait( false );
                                var attachment = Attachment.RestXmlFactory.CreateAttachmentInformation( attachmentInformationXml );
                                return new Objects.AddAttachmentResult( attachment );
                            }
                        }
                    }
                    catch (HttpRequestExceptionWithCode ex)
                    {
                        var sharepointError = ex.GetSharePointResponseAndCode();

                        // HttpRequestExceptionWithCode becomes a failed result instead of
                        // propagating, while other exception types still propagate. This one code
                        // becomes FileAlreadyExistsException, which AddOrReplaceAttachmentAsync
                        // looks for. A null error object falls through to the generic failed
                        // result.
                        if (sharepointError?.Code == -2130575257)
                        {
                            return new Objects.AddAttachmentResult( new FileAlreadyExistsException( $"List: {listUrl}, Item: {itemId}, Attachment: {attachmentName}",
                                                                                                  innerException: ex ) );
                        }

                        return new Objects.AddAttachmentResult( ex );
                    }
                }
            }
        }

        [NotNull]
        public async Task DeleteAttachmentAsync( [NotNull] string listUrl,
                                                 int itemId,
                                                 [NotNull] string attachmentName,
                                                 [CanBeNull] ILogger logger = null )
        {
            if (string.IsNullOrWhiteSpace( listUrl ))
            {
                throw new ArgumentNullException( nameof( listUrl ) );
            }

            if (itemId <= 0)
            {
                throw new ArgumentOutOfRangeException( nameof( itemId ), itemId, "ItemId must be greater than 1" );
            }

            if (string.IsNullOrWhiteSpace( attachmentName ))
            {
                throw new ArgumentNullException( nameof( attachmentName ) );
            }

            // Looking the attachment up by name first supplies the ObjectRestUrl the DELETE needs.
            // If that lookup throws, including AttachmentNotFoundException, nothing is deleted.
            var info = await GetAttachmentAsync( listUrl, itemId, attachmentName, logger )
                           .ConfigureAwait( false );

            await DeleteAttachmentAsync( info, logger ).ConfigureAwait( false );
        }

        [NotNull]
        public async Task DeleteAttachmentAsync( [NotNull] Attachment attachment, [CanBeNull] ILogger logger = null )
        {
            if (attachment is null)
            {
                throw new ArgumentNullException( nameof( attachment ) );
            }

            string queryUrl = attachment.ObjectRestUrl ?? throw new RestObjectDoesNotHaveObjectRestUrlException( attachment );

            string webUrl = RestfulUrlTools.GetWebUrlFromRestApiUrl( queryUrl );

            // This overload has only the Attachment, so the digest is fetched for the attachment's
            // web through the context provider rather than from a list lookup.
            var contextInfo = await _contextInformationProvider.GetContextInformationAsync( webUrl, logger )
                                                               .ConfigureAwait( false );

            var request = new HttpRequestMessage( HttpMethod.Delete, queryUrl );
            request.Headers.Add( "X-RequestDigest", contextInfo.FormDigestValue );
            request.Headers.Add( "X-HTTP-Method", "DELETE" );

            using (var client = await _clientProvider.GetCytefenHttpClientAsync( webUrl ).ConfigureAwait( false ))
            {
                using (await client.SendAsync( request ).ConfigureAwait( false ))
                {
                    //nothing to do here but dispose the response
                }
            }
        }

        /// <summary>
        /// Delete and re-add run only when the first add failed with FileAlreadyExistsException.
        /// Between the two steps the item has no attachment of that name. No result is returned; a
        /// failed add result is rethrown as its exception.
        /// </summary>
        public async Task AddOrReplaceAttachmentAsync( [NotNull] string listUrl,
                                                       int itemId,
                                                       [NotNull] string attachmentName,
                                                       [NotNull] byte[] attachmentData,
                                                       [CanBeNull] ILogger logger = null )
        {
            // Argument checks run inside AddAttachmentAsync, so invalid input throws from this
            // first call before anything is deleted.
            var addAttachmentResult = await AddAttachmentAsync( listUrl, itemId, attachmentName, attachmentData, logger )
                                          .ConfigureAwait( false );

            // The delete-and-add sequence runs at most once. The second add's result is final,
            // even if it fails again.
            if (!addAttachmentResult.Success && addAttachmentResult.Exception is FileAlreadyExistsException)
            {
                await DeleteAttachmentAsync( listUrl, itemId, attachmentName, logger )
                    .ConfigureAwait( false );

                addAttachmentResult = await AddAttachmentAsync( listUrl, itemId, attachmentName, attachmentData, logger )
                    .ConfigureAwait( false );
            }

            if (!addAttachmentResult.Success)
            {
                // Rethrows the stored exception with its original stack trace kept, instead of
                // wrapping it.
                ExceptionDispatchInfo.Capture( addAttachmentResult.Exception ).Throw();
            }
        }
    }
}
