/*
 * Downloads a site's settings XML file from a fixed location below the site URL and returns it
 * parsed as an XElement.
 */
using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Extensions;
using Cytefen.Restful.Shenanigans.Information.File;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteSettings
{
    internal class SiteSettingsProvider
    {
        private readonly CytefenHttpClientProvider _clientProvider;
        private readonly ILogger _cytefenLogger;

        public SiteSettingsProvider(CytefenHttpClientProvider clientProvider, ILogger cytefenLogger = default)
        {
            _clientProvider = clientProvider;
            _cytefenLogger = cytefenLogger;
        }

        [ItemCanBeNull]
        public async Task<XElement> GetSiteSettingsAsync(string siteUrl)
        {
            // The path is appended to siteUrl as given, so "/sites/a" becomes
            // "/sites/a/CytefenSettings/SiteSettings.xml"; a trailing slash on siteUrl would give
            // a double slash.
            var pathToSiteSettings = $"{siteUrl}/CytefenSettings/SiteSettings.xml";
            var fileOperationProvider = FileOperationProvider.GetOrCreateFileOperationProviderForClientProvider(_clientProvider);
            // The result may be null, as the ItemCanBeNull annotation declares, so callers must
            // handle a null element.
            return await fileOperationProvider.DownloadFileAsXmlIfExistAsync(pathToSiteSettings).ConfigureAwait(false);
        }
    }
}
