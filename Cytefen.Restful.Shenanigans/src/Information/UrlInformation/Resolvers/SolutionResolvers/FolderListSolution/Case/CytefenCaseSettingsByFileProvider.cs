/*
 * Reads a site's settings XML through SiteSettingsProvider and turns its case-list section into a
 * CytefenSiteSettings holding a document library name and a folder structure. Each lookup is
 * cached by site url with a 60-minute absolute expiry. Repeated calls for the same url within that
 * time reuse the first result and do not fetch the XML again.
 */
using System;
using System.Threading.Tasks;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteSettings;
using Cytefen.Restful.Shenanigans.Tools;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.FolderListSolution.Case
{
    internal class CytefenCaseSettingsByFileProvider : ISiteSettingsProvider
    {
        private readonly CytefenHttpClientProvider _clientProvider;
        /// <summary>
        /// Each provider instance calls CreateIsolatedMemoryAppCache for its own cache, so two
        /// instances do not share cached settings.
        /// </summary>
        [NotNull]
        private readonly IAppCache _taskCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        /// <summary>
        /// Element names of the expected layout: a CaseList element holding
        /// CaseDocumentLibrary/ListName and FolderStructure.
        /// </summary>
        internal class XmlNames
        {
            public const string CaseListElement = "CaseList";
            public const string CaseDocumentLibrary = "CaseDocumentLibrary";
            public const string ListName = "ListName";
            public const string FolderStructure = "FolderStructure";
        }


        public CytefenCaseSettingsByFileProvider(CytefenHttpClientProvider clientProvider, ILogger? cytefenLogger = null)
        {
            _clientProvider = clientProvider;
        }

        public Task<CytefenSiteSettings?> GetSiteSettingsAsync(string siteUrl)
        {
            return _taskCache.GetOrAddAsync(siteUrl, async ce =>
                {
                    ce.AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(60);
                    // A new SiteSettingsProvider is created only when the cache has no entry for
                    // this url.
                    var configProvider = new SiteSettingsProvider(_clientProvider);
                    var configXml = await configProvider.GetSiteSettingsAsync(siteUrl).ConfigureAwait(false);
                        
                    // With no settings XML, null is returned rather than a settings object filled
                    // with defaults.
                    if (configXml == null)
                    {
                        return null;
                    }

                    var caseListElement = configXml.Element(XmlNames.CaseListElement);
                    // Any missing element along CaseList/CaseDocumentLibrary/ListName leaves the
                    // library name null.
                    var documentLibraryName = caseListElement?.Element(XmlNames.CaseDocumentLibrary)?.Element(XmlNames.ListName)?.Value;
                    var folderStructureString = caseListElement?.Element(XmlNames.FolderStructure)?.Value;
                    // The text must exactly match a BalanceFolderStructure member name.
                    // Enum.IsDefined with a string checks names only and is case-sensitive, so a
                    // blank value, a number such as "1" or a differently cased name all fall back
                    // to Name.
                    var folderStructure = !string.IsNullOrWhiteSpace(folderStructureString) && Enum.IsDefined(typeof(BalanceFolderStructure), folderStructureString) ? (BalanceFolderStructure)Enum.Parse(typeof(BalanceFolderStructure), folderStructureString) : BalanceFolderStructure.Name;
                    return new CytefenSiteSettings { FolderStructure = folderStructure, DocumentLibraryName = documentLibraryName };
                }
            );
        }
    }
}
