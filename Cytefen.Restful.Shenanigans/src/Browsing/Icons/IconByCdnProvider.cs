/*
 * Fetches file-type icons as SVG from a fixed CDN URL template, looked up either by icon name or
 * by a file extension or URL. Both public methods lowercase their input into a cache key, map it
 * to an icon name with a fallback, fill the template, and download through GetIconUncachedAsync.
 * Each result is held for 24 hours in one cache per instance, which name keys and extension keys
 * share. Extension keys keep the leading dot from Path.GetExtension, so they stay apart from name
 * keys that lack one.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Tools;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Browsing.Icons
{
    internal class IconByCdnProvider
    {
        [NotNull]
        private readonly CytefenHttpClientProvider _clientProvider;
        [NotNull]
        private readonly IAppCache _iconCache = CachingHelpers.CreateIsolatedMemoryAppCache();
        private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24);
        private const string IconCdn = "https://res-1.cdn.office.net/files/fabric-cdn-prod_20230223.001/assets/item-types/20/{0}.svg";

        public IconByCdnProvider([NotNull] CytefenHttpClientProvider clientProvider)
        {
            _clientProvider = clientProvider;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null, empty or whitespace name. The cancellation
        /// token is checked only after the download completes, so it cannot abort a request in
        /// progress.
        /// </summary>
        [NotNull]
        [ItemCanBeNull]
        public Task<Icon> GetIconByNameAsync([NotNull] string name, [CanBeNull] ILogger logger = null, CancellationToken? cancellationToken = null)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentNullException(nameof(name));

            var key = name.ToLower();
            return _iconCache.GetOrAddAsync(key,
                async ce =>
                {
                    ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                    var filepath = MapToPathByName(key);
                    var icon = await GetIconUncachedAsync(filepath, logger).ConfigureAwait(false);
                    cancellationToken?.ThrowIfCancellationRequested();

                    return icon;
                });
        }

        /// <summary>
        /// A bare extension gets a dot first, so docx becomes .docx. Input such as a/Report.PDF
        /// gives .PDF and the key .pdf. Input with a dot but no extension after its last slash,
        /// such as v1.2/page, gives an empty extension and so the genericfile icon.
        /// </summary>
        [NotNull]
        [ItemCanBeNull]
        public Task<Icon> GetIconByExtensionAsync([NotNull] string urlOrExtension, [CanBeNull] ILogger logger = null, CancellationToken? cancellationToken = null)
        {
            if (string.IsNullOrWhiteSpace(urlOrExtension))
                throw new ArgumentNullException(nameof(urlOrExtension));

            if (!urlOrExtension.Contains("."))
                urlOrExtension = "." + urlOrExtension;

            var extension = Path.GetExtension(urlOrExtension);
            var key = extension.ToLower();
            return _iconCache.GetOrAddAsync(key,
                async ce =>
                {
                    ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
                    var filepath = MapToPathByExtension(key);
                    var icon = await GetIconUncachedAsync(filepath, logger).ConfigureAwait(false);
                    cancellationToken?.ThrowIfCancellationRequested();

                    return icon;
                });
        }
            
        /// <summary>
        /// The leading dot is stripped because mapping entries are dotless, and the lookup is
        /// case-sensitive, so the key must already be lowercase. Example: .mdb trims to mdb, maps
        /// to accdb and fills the template with accdb, and an unlisted extension uses genericfile.
        /// </summary>
        private string MapToPathByExtension([NotNull] string extension)
        {
            extension = extension.Trim('.');
            if (!IconExtensionMappingList.Mappings.ContainsKey(extension))
                extension = IconNames.GenericFile;
            else
                extension = IconExtensionMappingList.Mappings[extension];

            return string.Format(IconCdn, extension);
        }

        /// <summary>
        /// Any name not among the IconNames constants, compared case-insensitively, falls back to
        /// listitem.
        /// </summary>
        private static string MapToPathByName([NotNull] string name)
        {
            if (!IconNames.GetList().Contains(name, StringComparer.OrdinalIgnoreCase))
                name = IconNames.ListItem;

            return string.Format(IconCdn, name);
        }

        /// <summary>
        /// FileType comes from the extension of filePath, which is svg for the template. Any
        /// exception is logged as a warning when a logger is given and becomes null, and the client
        /// is disposed when the method returns.
        /// </summary>
        [NotNull]
        [ItemCanBeNull]
        private async Task<Icon> GetIconUncachedAsync([NotNull] string filePath, [CanBeNull] ILogger logger = null)
        {
            using var client = await _clientProvider.GetCytefenHttpClientAsync(_clientProvider.BaseUrl).ConfigureAwait(false);
            try
            {
                var icon = await client.GetByteArrayAsync(filePath).ConfigureAwait(false);
                return new Icon { Image = icon, FileType = Path.GetExtension(filePath).Trim('.') };
            }
            catch (Exception e)
            {
                logger?.Log($"Unable to retrieve icon {filePath}. {e}", Severity.Warning);
                return null;
            }
        }
    }
}
