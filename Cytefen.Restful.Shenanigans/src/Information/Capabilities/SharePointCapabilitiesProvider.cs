/*
 * Resolves the SharePoint capabilities of a site by reading its library version from the context
 * information and caching the result per host. One provider is kept per client provider in a
 * static cache for a day, and each provider keeps its own per-host cache, also for a day. A
 * relative URL is first made absolute with the scheme, host and port of the client's base URI. It
 * is then reduced to its full host to form the cache key. Hosts containing sharepoint.com skip the
 * lookup and get the maximum capabilities.
 */
using System;
using System.Threading.Tasks;
using Cytefen.Authentication.AzureContextProvider;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.SharePoint.Abstractions.Services;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;
using Cytefen.SharePoint.Abstractions.Model;

namespace Cytefen.Restful.Shenanigans.Information.Capabilities
{
    [PublicAPI]
    // ReSharper disable once ClassNeverInstantiated.Global
    public class SharePointCapabilitiesProvider : ISharePointCapabilitiesProvider
    {
        [NotNull]
        private readonly CytefenHttpClientProvider _clientProvider;

        [NotNull]
        private readonly ContextInformationProvider _contextInformationProvider;

        [NotNull]
        public static SharePointCapabilitiesProvider GetOrCreateSharePointCapabilitiesProviderForCytefenHttpClientProvider(
            CytefenHttpClientProvider clientProvider)
        {
            if (clientProvider is null)
            {
                throw new ArgumentNullException(nameof(clientProvider));
            }

            // Keyed by the client provider. After a day the entry expires and the next call builds
            // a fresh provider, which starts with an empty per-host cache.
            return PerCytefenHttpClientProviderSharePointCapabilitiesProviderCache.GetOrAdd(
                clientProvider,
                ce =>
                {
                    ce.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(1);

                    return new SharePointCapabilitiesProvider(clientProvider);
                });
        }

        /// <summary>
        /// Cache key is the host.
        /// </summary>
        [NotNull]
        private readonly IAppCache _capabilitiesCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        [NotNull]
        private static readonly IAppCache PerCytefenHttpClientProviderSharePointCapabilitiesProviderCache =
            CachingHelpers.CreateIsolatedMemoryAppCache();

        public SharePointCapabilitiesProvider(CytefenHttpClientProvider clientProvider)
        {
            _clientProvider = clientProvider ?? throw new ArgumentNullException(nameof(clientProvider));
            _contextInformationProvider =
                ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(
                    clientProvider);
        }

        [Pure]
        [NotNull]
        public async Task<ISharePointCapabilities> GetCapabilitiesAsync(string url)
        {
            // The extension method substitutes the client's base URL for a missing url before
            // calling this, so null only arrives from direct callers.
            if (url == null)
            {
                throw new ArgumentNullException(nameof(url));
            }

            var cytefenUrl = new CytefenUrl(url);

            if (!cytefenUrl.IsAbsolute)
            {
                // Only the client's BaseUri is needed, and the client is disposed right after its
                // host, scheme and port are copied.
                using (var client = await _clientProvider.GetCytefenHttpClientAsync(url).ConfigureAwait(false))
                {
                    var uri = client.BaseUri;

                    cytefenUrl.HostName = uri.Host;
                    cytefenUrl.Protocol = uri.Scheme;
                    cytefenUrl.Port = (ushort)uri.Port;
                }
            }

            // For example, two sites under the same host both reduce to one full host and share
            // one cache entry.
            var hostUrl = NormalizeUrl(cytefenUrl);  // Use the host URL for caching.

            // Hosts containing this get the maximum capabilities.
            if (hostUrl.IndexOf("sharepoint.com", StringComparison.OrdinalIgnoreCase) > -1)
            {
                return SharePointCapabilities.MaxCapabilities;
            }

            // The factory is given the original url, not hostUrl. The version is therefore read
            // from whichever site first misses the cache for this host, and that result serves
            // every site on the host until the entry expires.
            return await _capabilitiesCache
                .GetOrAddAsync(
                    hostUrl,
                    ce =>
                    {
                        ce.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(1);

                        return GetCapabilitiesUncachedAsync(url);
                    })
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Gets capabilities without consulting cache, except for underlying context information.
        /// </summary>
        /// <param name="hostUrl">The host to get the capabilities for.</param>
        /// <returns>The retrieved capabilities.</returns>
        [NotNull]
        [Pure]
        [ItemNotNull]
        private async Task<SharePointCapabilities> GetCapabilitiesUncachedAsync([NotNull] string hostUrl)
        {
            // LibraryVersion is parsed by the Version string constructor, so text that is not a
            // valid version throws from inside the cache factory.
            return new SharePointCapabilities(new Version((await _contextInformationProvider.GetContextInformationAsync(hostUrl).ConfigureAwait(false)).LibraryVersion));
        }

        /// <summary>
        /// Normalizes URL returning only the host part of the url.
        /// </summary>
        /// <param name="url">URL to be normalized.</param>
        /// <returns>Normalized URL.</returns>
        [NotNull]
        [Pure]
        private static string NormalizeUrl([NotNull] CytefenUrl url)
        {
            // Just return the host, dropping the path part of URL which can specify web site
            return url.FullHost;
        }
    }
}
