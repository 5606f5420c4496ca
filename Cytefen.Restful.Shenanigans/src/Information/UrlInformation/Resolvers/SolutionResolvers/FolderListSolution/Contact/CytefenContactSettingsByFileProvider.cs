/*
 * Reads a site's settings XML through SiteSettingsProvider and produces contact settings. The
 * library name comes from the LibraryName attribute of the FolderListEvents element, and the
 * folder structure is always Name. Lookups are cached per provider instance by site url with a
 * 60-minute absolute expiry.
 */
using System;
using System.Threading.Tasks;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteSettings;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.FolderListSolution.Contact
{
    internal class CytefenContactSettingsByFileProvider : ISiteSettingsProvider
    {
        private readonly CytefenHttpClientProvider _clientProvider;
        [NotNull]
        private readonly IAppCache _taskCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        /// <summary>
        /// Unlike the case settings, the library name here is read from an attribute, not from a
        /// child element.
        /// </summary>
        internal class XmlNames
        {
            public const string FolderListEvents = "FolderListEvents";
            public const string LibraryName = "LibraryName";
        }


        public CytefenContactSettingsByFileProvider(CytefenHttpClientProvider clientProvider, ILogger? cytefenLogger = null)
        {
            _clientProvider = clientProvider;
        }

        public Task<CytefenSiteSettings> GetSiteSettingsAsync(string siteUrl)
        {
            return _taskCache.GetOrAddAsync(siteUrl, async ce =>
                {
                    ce.AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(60);
                    // A new SiteSettingsProvider is created only when the cache has no entry for
                    // this url.
                    var configProvider = new SiteSettingsProvider(_clientProvider);
                    var configXml = await configProvider.GetSiteSettingsAsync(siteUrl).ConfigureAwait(false);

                    // With no settings XML, no settings object is built and null is returned.
                    if (configXml == null)
                        return null;

                    // If FolderListEvents is absent, the null-conditional leaves libraryName null.
                    var libraryName = configXml.Element(XmlNames.FolderListEvents)?.GetAttributeValueAsString(XmlNames.LibraryName);
                    return new CytefenSiteSettings { FolderStructure = BalanceFolderStructure.Name, DocumentLibraryName = libraryName };
                }
            );
        }
    }
}
