/*
 * Makes sure a folder exists on a SharePoint web through its REST API, creating the folder and any
 * missing parent folders, and returns the folder's parsed information. EnsureFolderAsync
 * normalizes the folder URL and serves results from a per-instance cache for one hour. On a cache
 * miss, the uncached path looks the folder up. If the folder is absent, it first ensures the
 * parent by calling back into EnsureFolderAsync, then adds the folder. The server's capabilities
 * choose between the path-based endpoints and the URL-based ones, for both lookup and creation,
 * and each creation request carries a form digest from the context information provider.
 */
#nullable enable

using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.HttpClients.Exceptions;
using Cytefen.Logging;
using JetBrains.Annotations;
using Cytefen.Model.Exceptions;
using Cytefen.Restful.Shenanigans.Information.Capabilities;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model;
using Cytefen.SharePoint.Abstractions.Model.FileSystem;
using Cytefen.UrlUtilities;

namespace Cytefen.Restful.Shenanigans.Information.Folder
{
[PublicAPI]
public class FolderEnsurer : IDisposable
{
	private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours( 1 );

	private const int FileOrFolderNotFoundErrorCode = -2147024894;

	[NotNull]
	private readonly CytefenHttpClientProvider _clientProvider;

	[NotNull]
	private readonly ContextInformationProvider _contextInfoProvider;

	[NotNull]
	private readonly IAppCache _folderCache = CachingHelpers.CreateIsolatedMemoryAppCache();

	[NotNull]
	private readonly ConcurrentBag< IDisposable > _disposables = new();

	public FolderEnsurer( CytefenHttpClientProvider clientProvider )
	{
		_clientProvider = clientProvider ?? throw new ArgumentNullException( nameof( clientProvider ) );
		// Obtained from the client provider; it later supplies the form digest that
		// EnsureRequestHeaders adds to creation requests.
		_contextInfoProvider =
			ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(
				clientProvider );
	}

	/// <summary>
	/// Produces both the cache key and the path used in requests. An absolute URL becomes whatever
	/// GetHostRelativeUrl returns, while a relative one loses everything from its last '?', so
	/// '/sites/a/Docs?x=1' becomes '/sites/a/Docs'.
	/// </summary>
	[NotNull]
	private static string NormalizeUrl( [NotNull] string url )
	{
		var urlObject = new CytefenUrl( url );
		if( urlObject.IsAbsolute )
		{
			url = $"{urlObject.GetHostRelativeUrl()}";
		}
		else
		{
			var queryStringStart = url.LastIndexOf( '?' );
			if( queryStringStart >= 0 )
			{
				url = url.Substring( 0, queryStringStart );
			}
		}

		return url;
	}

	[NotNull]
	public async Task< IFolder > EnsureFolderAsync( string webUrl, string folderUrl, ILogger? logger = null )
	{
		if( webUrl == null )
		{
			throw new ArgumentNullException( nameof( webUrl ) );
		}

		if( folderUrl == null )
		{
			throw new ArgumentNullException( nameof( folderUrl ) );
		}

		var normalizedUrl = NormalizeUrl( folderUrl );
		// Only the normalized URL reaches the uncached path, so lookup and creation use the same
		// form as the cache key. The factory gives each new entry a one-hour absolute expiry.
		return await _folderCache.GetOrAddAsync( normalizedUrl,
				ce =>
				{
					ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
					return EnsureFolderUncachedAsync( webUrl, normalizedUrl, logger );
				} )
			.ConfigureAwait( false );
	}

	private async Task< IFolder > EnsureFolderUncachedAsync( string webUrl, string folderUrl, ILogger? logger )
	{
		if( webUrl == null )
		{
			throw new ArgumentNullException( nameof( webUrl ) );
		}

		if( folderUrl == null )
		{
			throw new ArgumentNullException( nameof( folderUrl ) );
		}

		// The client is disposed when this method returns, after both the lookup and the creation
		// have used it.
		using var client = await _clientProvider.GetCytefenHttpClientAsync( webUrl ).ConfigureAwait( false );
		// Capabilities are fetched for the folder URL and decide which endpoint family the lookup
		// and the add both use.
		var capabilities =
			await SharePointCapabilitiesProvider.GetOrCreateSharePointCapabilitiesProviderForCytefenHttpClientProvider(
					_clientProvider )
				.GetCapabilitiesAsync( folderUrl )
				.ConfigureAwait( false );

		// Check if exists
		var checkedFolder = await TryGetFolderAsync( client, capabilities, webUrl, folderUrl, logger )
			.ConfigureAwait( false );
		if( checkedFolder != null )
		{
			return checkedFolder;
		}

		// Otherwise create it
		var folderParent = GetParentFolderUrl( folderUrl );
		// Recursion stops at the first ancestor that already exists. For example, with only
		// '/sites/a/Docs' present, ensuring '/sites/a/Docs/x/y' first ensures '/sites/a/Docs/x'
		// and then adds y. The parent call passes no logger and goes through the cache, so
		// ancestors are cached as well.
		await EnsureFolderAsync( webUrl, folderParent )
			.ConfigureAwait( false );

		FolderInformation? addedFolder = null;
		if( capabilities.SupportsResourcePaths )
		{
			addedFolder = await AddUsingServerRelativePath( client, webUrl, folderUrl, logger )
				.ConfigureAwait( false );
		}
		else
		{
			addedFolder = await AddUsingServerRelativeUrl( client, webUrl, folderUrl, logger )
				.ConfigureAwait( false );
		}

		if( addedFolder != null )
		{
			return addedFolder;
		}

		throw new CouldNotCreateFolderException( folderUrl );
	}

	[NotNull]
	private async Task< FolderInformation? > TryGetFolderAsync( CytefenHttpClient client,
		[NotNull] ISharePointCapabilities capabilities, string webUrl, string folderUrl, ILogger? logger )
	{
		// Each endpoint encodes the folder URL differently: the decoded-url form for the path API
		// and the string-parameter form for the URL API. The encoded value travels in the @t or @u
		// query alias.
		string url;
		if( capabilities.SupportsResourcePaths )
		{
			folderUrl = RestfulUrlTools.EncodeValueForRestDecodedUrlParameter( folderUrl );
			url = UrlTools.CombineUrls( webUrl,
				$"/_api/web/getFolderByServerRelativePath(decodedurl=@t)?@t='{folderUrl}'" );
		}
		else
		{
			folderUrl = RestfulUrlTools.EncodeValueForRestStringParameter( folderUrl );
			url = UrlTools.CombineUrls( webUrl,
				$"/_api/web/GetFolderByServerRelativeUrl(@u)?@u='{folderUrl}'" );
		}

		try
		{
			var folderElement = await client.GetXElementAsync( url ).ConfigureAwait( false );
			return FolderInformation.RestXmlFactory.Create( folderElement );
		}
		catch( HttpRequestExceptionWithCode exc )
		{
			// WebApi returns 500 for some entities that don't exist, e.g. folders
			if( exc.StatusCode == 500 && exc.HResult == -2146233088
				|| exc.StatusCode == 404 )
			{
				return null;
			}

			logger = logger ?? LoggingTools.NullLoggerInstance;
			logger.Log(
				$@"Unhandled error in {nameof( TryGetFolderAsync )} for {nameof( folderUrl )}: {folderUrl} || {nameof( webUrl )}: {webUrl} || {nameof( HttpRequestExceptionWithCode )}: {exc}",
				Severity.Error );
			throw;
		}
		catch( Exception exc )
		{
			logger = logger ?? LoggingTools.NullLoggerInstance;
			logger.Log(
				$@"Unhandled error in {nameof( TryGetFolderAsync )}  for {nameof( folderUrl )}: {folderUrl} || {nameof( webUrl )}: {webUrl} || {nameof( Exception )}: {exc}",
				Severity.Error );
			throw;
		}
	}

	/// <summary>
	/// Must run before SendAsync. It adds the web's form digest and marks the request as a POST
	/// through X-HTTP-Method.
	/// </summary>
	private async Task EnsureRequestHeaders( HttpRequestMessage request, string webUrl, ILogger? logger )
	{
		var contextInfo = await _contextInfoProvider.GetContextInformationAsync( webUrl, logger )
			.ConfigureAwait( false );
		request.Headers.Add( "X-RequestDigest", contextInfo.FormDigestValue );
		request.Headers.Add( "X-HTTP-Method", "POST" );
	}

	private async Task< FolderInformation > AddUsingServerRelativePath( CytefenHttpClient client, string webUrl,
		string folderUrl, ILogger? logger )
	{
		folderUrl = RestfulUrlTools.EncodeValueForRestDecodedUrlParameter( folderUrl );

		var url = UrlTools.CombineUrls( webUrl,
			$"/_api/web/Folders/AddUsingPath(decodedurl=@t)?@t='{folderUrl}'" );
		var request = new HttpRequestMessage( HttpMethod.Post, url );
		await EnsureRequestHeaders( request, webUrl, logger ).ConfigureAwait( false );
		XElement addedFolderElement;
		using( var result = await client.SendAsync( request ).ConfigureAwait( false ) )
		{
			addedFolderElement = await result.Content.ReadAsXElementAsync().ConfigureAwait( false );
		}

		var newFolder = FolderInformation.RestXmlFactory.Create( addedFolderElement );
		return newFolder;
	}

	private async Task< FolderInformation > AddUsingServerRelativeUrl( CytefenHttpClient client, string webUrl,
		string folderUrl, ILogger? logger )
	{
		var url = $@"{webUrl}/_api/web/folders";
		folderUrl = RestfulUrlTools.EncodeValueForRestStringParameter( folderUrl );
		// The body is an object literal with single-quoted names that declares the SP.Folder type.
		// The folder URL is string-parameter encoded because it sits inside single quotes.
		var bodyString =
			$@"{{ '__metadata': {{ 'type': 'SP.Folder' }}, 'ServerRelativeUrl': '{folderUrl}'}}";
		var request = new HttpRequestMessage( HttpMethod.Post, url ) {Content = new StringContent( bodyString, Encoding.UTF8 )};
		await EnsureRequestHeaders( request, webUrl, logger ).ConfigureAwait( false );
		XElement addedFolderElement;
		using( var result = await client.SendAsync( request ).ConfigureAwait( false ) )
		{
			addedFolderElement = await result.Content.ReadAsXElementAsync().ConfigureAwait( false );
		}

		var newFolder = FolderInformation.RestXmlFactory.Create( addedFolderElement );
		return newFolder;
	}

	public void Dispose()
	{
		// Disposes a snapshot of the bag and skips null entries.
		foreach( var disposable in _disposables.ToArray() )
		{
			disposable?.Dispose();
		}
	}

	[NotNull]
	private static string GetParentFolderUrl( [NotNull] string folderUrl )
	{
		// Trailing slashes are trimmed first, so '/sites/a/Docs/x/' yields '/sites/a/Docs' rather
		// than '/sites/a/Docs/x'. A URL with no '/' left throws, so an ensure chain that climbs
		// that far without finding an existing folder fails at that point.
		folderUrl = folderUrl.TrimEnd( '/' );
		var lastBreak = folderUrl.LastIndexOf( '/' );
		if( lastBreak < 0 )
		{
			throw new Exception( "GetParentFolderUrl has no more Folders to Trim from Url" );
		}

		return folderUrl.Substring( 0, lastBreak );
	}
}
}
