/*
 * Copies or moves a single file on a SharePoint site by POSTing a JSON payload to the
 * SP.MoveCopyUtil REST endpoint. Instances are cached per client provider for 24 hours, and each
 * pairs that client provider with a context-information provider. A call validates the target name
 * and resolves the target's context information to get the web URL and form digest. It then makes
 * both URLs absolute against that web, encodes them according to the server's capabilities, and
 * sends the request. SharePoint error codes in a failed response become specific exceptions for a
 * too-long path or an existing file; all others are rethrown.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using CommunityToolkit.Diagnostics;

using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.HttpClients.Exceptions;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.Capabilities;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.ErrorHandling;
using Cytefen.Restful.Shenanigans.Information.Folder;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.UrlUtilities;

using JetBrains.Annotations;

using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Information.File
{
  internal class MoveCopyUtilOperationProvider
  {
    [NotNull]
    public static MoveCopyUtilOperationProvider GetOrCreateFileOperationProviderForClientProvider([NotNull] CytefenHttpClientProvider clientProvider)
    {
      if (null == clientProvider) {
        throw new ArgumentNullException(nameof(clientProvider));
      }

      // GetOrAdd runs the factory only when no live entry exists for this provider, so repeated
      // calls within the 24-hour window return the same instance; the factory sets the expiry on
      // the entry before it is stored.
      return PerClientProviderMoveCopyUtilOperationProviderCache.GetOrAdd(clientProvider,
                                                                          ce =>
                                                                          {
                                                                            ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;

                                                                            return new MoveCopyUtilOperationProvider(clientProvider);
                                                                          });
    }

    public MoveCopyUtilOperationProvider([NotNull] CytefenHttpClientProvider clientProvider)
    {
      this._clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
      // The context-information provider is also obtained per client provider, so it is shared
      // with other code using the same client provider.
      this._contextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(clientProvider);
    }

    // URL should be either relative to the web (e.g. /Shared Documents/filename.ext) or Server-relative (e.g. /sites/de-test/Shared Documents/filename.ext)
    public Task MoveFileAsync([NotNull] String sourceFileUrl, [NotNull] String targetFileUrl, Boolean overWrite = false, ILogger logger = null) =>
          this.CopyOrMoveFileAsync(sourceFileUrl, targetFileUrl, overWrite, move: true, logger);

    /// <summary>
    /// Differs from MoveFileAsync only in the move flag, which selects the copyFile endpoint
    /// instead of moveFile.
    /// </summary>
    public Task CopyFileAsync([NotNull] String sourceFileUrl, [NotNull] String targetFileUrl, Boolean overWrite = false, ILogger logger = null) =>
          this.CopyOrMoveFileAsync(sourceFileUrl, targetFileUrl, overWrite, move: false, logger);

    // URL should be either relative to the web (e.g. /Shared Documents/filename.ext) or Server-relative (e.g. /sites/de-test/Shared Documents/filename.ext)
    private async Task CopyOrMoveFileAsync([NotNull] String sourceFileUrl, [NotNull] String targetFileUrl, Boolean overWrite = false, Boolean move = false, ILogger logger = null)
    {
      Guard.IsNotNullOrWhiteSpace(sourceFileUrl, nameof(sourceFileUrl));
      Guard.IsNotNullOrWhiteSpace(targetFileUrl, nameof(targetFileUrl));

      // The name taken from the target is checked before any network call, so an illegal name
      // fails fast with IllegalFileOrFolderNameException.
      String targetFileNameOrLastFolder = targetFileUrl.GetFileOrLastFolder();

      if (!SharePointOnlineFileFolderNameSanitation.IsNameLegal(targetFileNameOrLastFolder)) {
        // Target filename has bad characters. Abort because SharePoint will likely go off the deep end.
        throw new IllegalFileOrFolderNameException(targetFileNameOrLastFolder);
      }

      // GetContextInformationAsync needs to be called using the entire target URL so that the correct site (ContextInformation) is obtained if the Directory contains a site collection
      ContextInformation targetContextInfo = await this._contextInformationProvider.GetContextInformationAsync(targetFileUrl, logger).ConfigureAwait(false);

      // Both URLs are resolved against the target's web, so a relative source is taken to live
      // under that same web, and the request below is sent to that web's endpoint.
      String webUrl = targetContextInfo.WebFullUrl;
      sourceFileUrl = webUrl.EnsureAbsoluteUrl(sourceFileUrl);
      targetFileUrl = webUrl.EnsureAbsoluteUrl(targetFileUrl);

      // The form digest comes from the same context as the web URL, so the X-RequestDigest header
      // matches the web the POST targets.
      String requestDigest = targetContextInfo.FormDigestValue;

      // The capabilities decide the encoding: servers supporting resource paths get decoded-URL
      // parameter encoding, and others get URI escaping followed by string-parameter encoding.
      var sharepointSupportInformation = await this._clientProvider.GetCapabilitiesAsync().ConfigureAwait(false);

      String copyMovePayload;

      // If this SharePoint does supports resource path-based relative URLs
      if (sharepointSupportInformation.SupportsResourcePaths) {
        String sourceFileAbsoluteEscapedHexEscapedUrl = sourceFileUrl.EncodeValueForRestDecodedUrlParameter();
        String targetFileAbsoluteEscapedHexEscapedUrl = targetFileUrl.EncodeValueForRestDecodedUrlParameter();
        copyMovePayload = CreateCopyMovePayload(sourceFileAbsoluteEscapedHexEscapedUrl, targetFileAbsoluteEscapedHexEscapedUrl, overWrite);
      } else { // The SharePoint does not support resource path-based relative URLs
        String sourceFileAbsoluteEscapedUrl = Uri.EscapeUriString(sourceFileUrl).EncodeValueForRestStringParameter();

        String targetFileAbsoluteEscapedUrl = targetFileUrl;
        targetFileAbsoluteEscapedUrl = Uri.EscapeUriString(targetFileAbsoluteEscapedUrl).EncodeValueForRestStringParameter();

        copyMovePayload = CreateCopyMovePayload(sourceFileAbsoluteEscapedUrl, targetFileAbsoluteEscapedUrl, overWrite);
      }
      

      // For example, move=true yields {webUrl}/_api/SP.MoveCopyUtil.moveFile and move=false yields
      // {webUrl}/_api/SP.MoveCopyUtil.copyFile.
      String moveOrCopyStr = (move) ? "move" : "copy";
      var copyMoveOperationUrl = webUrl + "/_api/SP.MoveCopyUtil." + moveOrCopyStr + "File";

      var content = new StringContent(copyMovePayload, Encoding.UTF8);
      // The verbose JSON content type replaces the text/plain default that StringContent sets.
      content.Headers.ContentType = RequestJsonHelper.VerboseJsonHeaderValue;
      var request = new HttpRequestMessage(HttpMethod.Post, copyMoveOperationUrl) {
                                    Content = content
                                  };
      request.Headers.Add("X-RequestDigest", requestDigest);
      request.Headers.Add("X-HTTP-Method", "POST");

      CytefenHttpClient client = await this._clientProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false);
      // A successful send returns at once; only HttpRequestExceptionWithCode is inspected here,
      // and other exceptions propagate unchanged.
      try {
        using HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
        // Got a 200 code, job's done
        return;
      } catch (HttpRequestExceptionWithCode ex) {
        // Parsing yields null when the body holds no SharePoint error structure; that case, and
        // any code not listed below, rethrows the original exception with its stack intact.
        SharePointResponseCodeAndErrorMessage sharepointResponseCodeAndErrorMessage = SharePointResponseCodeAndErrorMessage.ParseFromErrorResponseMessage(ex.ResponseBody);
        if (null != sharepointResponseCodeAndErrorMessage) {
          switch (sharepointResponseCodeAndErrorMessage.Code) {
            // This code is translated to FileOrFolderPathTooLongException, reported against the
            // absolute target URL.
            case -2146232832:
              throw new FileOrFolderPathTooLongException(targetFileUrl, ex.Message, ex);
            case -2130575257: // FILE NAME ALREADY EXISTS
              throw new FileAlreadyExistsException(targetFileUrl, ex.Message, ex);
            default: // Unhandled SharePoint error code
              throw;
          }
        } else {
          throw;
        } // Unhandled error which did not carry a SharePoint error code response
      } finally {
        // The client is disposed on every path, including after the early return and after each
        // rethrow.
        client.Dispose();
      }
    }

    [NotNull]
    private static String CreateCopyMovePayload([NotNull] String sourceUrl, [NotNull] String destinationUrl, Boolean overWrite = false)
    {
      Guard.IsNotNullOrWhiteSpace(sourceUrl, nameof(sourceUrl));
      Guard.IsNotNullOrWhiteSpace(destinationUrl, nameof(destinationUrl));

      // Boolean.ToString gives True or False, so ToLower is needed for a JSON literal; for
      // example, sources A and B with overWrite false produce { "srcUrl": "A", "destUrl": "B",
      // "overwrite": false }.
      return String.Format(CopyMovePayloadTemplate, sourceUrl, destinationUrl, overWrite.ToString().ToLower());
    }

    [NotNull]
    private static readonly IAppCache PerClientProviderMoveCopyUtilOperationProviderCache = CachingHelpers.CreateIsolatedMemoryAppCache();

    private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24);

    [NotNull]
    private static readonly String CopyMovePayloadTemplate = @"{{ ""srcUrl"": ""{0}"", ""destUrl"": ""{1}"", ""overwrite"": {2} }}";

    [NotNull]
    private readonly CytefenHttpClientProvider _clientProvider;

    [NotNull]
    private readonly ContextInformationProvider _contextInformationProvider;
  }
}
