/*
 * Fetches one site's information over HTTP and parses it with SiteInformation.RestXmlFactory.
 * Instances are cached per CytefenHttpClientProvider in a static isolated cache for a day, and
 * each instance obtains its context information provider from a similar per-client getter.
 * GetSiteInformationAsync resolves a non-absolute address through that context provider, opens a
 * client for the site collection URL, sends GET {webUrl}/_api/site and turns the XML response into
 * a SiteInformation.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Information.Site;

/// <summary>
///     Provide information about a site using the site rest api.
/// </summary>
[PublicAPI]
public class SiteOperationProvider
{
    [NotNull]
    private static readonly IAppCache PerCytefenHttpClientProviderSiteInformationProviderCache =
        CachingHelpers.CreateIsolatedMemoryAppCache();

    /// <summary>
    /// Applied as an absolute expiration, so an entry is rebuilt one day after it was created,
    /// regardless of how often it is read in between.
    /// </summary>
    private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromDays( 1 );

    [NotNull]
    private readonly CytefenHttpClientProvider _clientProvider;

    [NotNull]
    private readonly ContextInformationProvider _contextInformationProvider;

    /// <summary>
    ///     A cache aware getter used to create and obtain per <paramref name="clientProvider" />.
    /// </summary>
    [NotNull]
    public static SiteOperationProvider GetOrCreateSiteInformationProviderForAzureContextProvider(
        CytefenHttpClientProvider clientProvider)
    {
        if (clientProvider == null)
        {
            throw new ArgumentNullException(nameof(clientProvider));
        }

        // The client provider object itself is the cache key. The factory sets the one-day
        // lifetime and builds a provider bound to this key.
        return PerCytefenHttpClientProviderSiteInformationProviderCache.GetOrAdd( clientProvider,
            ce =>
            {
                ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                return new SiteOperationProvider( clientProvider );
            } );
    }

    /// <summary>
    ///     Construct instance.
    /// </summary>
    public  SiteOperationProvider( CytefenHttpClientProvider clientProvider )
    {
        _clientProvider = clientProvider ?? throw new ArgumentNullException( nameof( clientProvider ) );
        _contextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider( clientProvider );
    }
    

    /// <summary>
    ///     Get information about a sites
    /// </summary>
    public async Task<SiteInformation> GetSiteInformationAsync( string webUrl )
    {
        var actualWebCollectionUrl = webUrl;

        // A well-formed absolute URL is used as is, both for the client and for the request.
        // Anything else, such as a relative path, is resolved into the web URL for the request and
        // the site collection URL for the client.
        if( !Uri.IsWellFormedUriString( webUrl, UriKind.Absolute ) )
        {
            var contextInformation = await _contextInformationProvider
                                       .GetContextInformationAsync( webUrl )
                                       .ConfigureAwait( false );
            webUrl = contextInformation.WebFullUrl;
            actualWebCollectionUrl = contextInformation.SiteFullUrl;
        }

        using( CytefenHttpClient client = await _clientProvider.GetCytefenHttpClientAsync( actualWebCollectionUrl )
                                                                .ConfigureAwait( false ) )
        {
            var requestUrl = webUrl + "/_api/site";

            var requestMessage = new HttpRequestMessage( HttpMethod.Get, requestUrl );

            using( HttpResponseMessage response = await client.SendAsync( requestMessage )
                                                              .ConfigureAwait( false ) )
            using( response.EnsureSuccessStatusCode() ?? throw new InvalidOperationException() )
            {
                // The whole body becomes the element handed to the factory. A root that is not an
                // Atom entry with content/properties therefore ends in MalformedXmlException.
                XElement doc = await response.Content.ReadAsXElementAsync()
                                             .ConfigureAwait( false );
                SiteInformation siteInformation = SiteInformation.RestXmlFactory.CreateSiteInformation( doc );
                return siteInformation;
            }
        }
    }
    
}
