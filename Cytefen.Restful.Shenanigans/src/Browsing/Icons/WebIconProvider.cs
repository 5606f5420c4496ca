/*
 * Fetches a site's logo image from the site's own REST endpoint and caches each result for 24
 * hours under the normalized site URL. GetWebIconAsync handles the cache and
 * GetWebIconUncachedAsync makes the request, turning a failure into a logged warning and null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Tools;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;
using Cytefen.Migrator.SharePoint.Common.Tools;

namespace Cytefen.Restful.Shenanigans.Browsing.Icons
{
    internal class WebIconProvider
    {
        [NotNull]
        private readonly CytefenHttpClientProvider _clientProvider;
        [NotNull]
        private readonly IAppCache _iconCache = CachingHelpers.CreateIsolatedMemoryAppCache();
        private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24);

        public WebIconProvider([NotNull] CytefenHttpClientProvider clientProvider)
        {
            _clientProvider = clientProvider;
        }

        [NotNull]
        [ItemCanBeNull]
        public Task<Icon> GetWebIconAsync([NotNull] string webUrl, [CanBeNull] ILogger logger = null, CancellationToken? cancellationToken = null)
        {
            // The cache key is the normalized URL, but the request uses webUrl as given. Two
            // spellings that normalize to the same key therefore get whichever icon was fetched
            // first. The cancellation token is checked only after the download.
            var normalizedUrl = UrlNormalization.NormalizeRelativeUrlForKeyUsage(webUrl);
            return _iconCache.GetOrAddAsync(normalizedUrl,
                async ce =>
                {
                    ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                    var icon = await GetWebIconUncachedAsync(webUrl, logger).ConfigureAwait(false);
                    cancellationToken?.ThrowIfCancellationRequested();

                    return icon;
                });
        }

        [NotNull]
        [ItemCanBeNull]
        private async Task<Icon> GetWebIconUncachedAsync([NotNull] string webUrl, [CanBeNull] ILogger logger = null)
        {
            var requestUrl = webUrl + "/_api/siteiconmanager/getsitelogo";
            // The client is obtained for the site URL itself, not for the provider's BaseUrl as in
            // IconByCdnProvider.
            using var client = await _clientProvider.GetCytefenHttpClientAsync(webUrl).ConfigureAwait(false);
            try
            {
                var icon = await client.GetByteArrayAsync(requestUrl).ConfigureAwait(false);
                // FileType is always jpg, whatever format the returned bytes are in.
                return new Icon { Image = icon, FileType = "jpg" };
            }
            catch (Exception e)
            {
                logger?.Log($"Unable to retrieve web icon for url {webUrl}. {e}", Severity.Warning);
                return null;
            }
        }
    }
}
