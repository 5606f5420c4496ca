/*
 * Reads the property bag for a URL's web or for its site collection and wraps it in
 * CytefenWebProperties. Each call first resolves the URL's context to get the site and web full
 * URLs, then reads properties for one of them through the cached web properties reader. Both
 * methods stamp the result with the same SiteUrl and WebUrl from that context, whichever bag they
 * read.
 */
using System.Threading.Tasks;
using CommunityToolkit.Diagnostics;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.Web;
using Cytefen.SharePoint.Abstractions.Model.ContextInformation;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.Web
{
    internal class CytefenWebPropertyProvider
    {
        [NotNull]
        private readonly CytefenHttpClientProvider _clientProvider;

        private readonly ILogger _cytefenLogger;

        public CytefenWebPropertyProvider([NotNull] CytefenHttpClientProvider clientProvider, ILogger cytefenLogger = default)
        {
            // Throws ArgumentNullException for a null client provider; the logger may be null and
            // is handed on to the context lookups.
            Guard.IsNotNull(clientProvider, nameof(clientProvider));

            _clientProvider = clientProvider;
            _cytefenLogger = cytefenLogger;
        }

        public async Task<CytefenWebProperties> GetCytefenWebPropertiesAsync(string url)
        {
            var contextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(_clientProvider);
            var propertyBagInformationProvider = CachedWebPropertiesReader.GetOrCreateWebInformationProviderForAzureContextProvider(_clientProvider);
            var contextInformation = await contextInformationProvider.GetContextInformationAsync(url, _cytefenLogger).ConfigureAwait(false);
            var webPropertyBagInformation = await propertyBagInformationProvider.GetPropertiesAsync(contextInformation.WebFullUrl).ConfigureAwait(false);
            // A null result from the reader leaves Properties null, so every getter on the
            // returned object yields null.
            var properties = webPropertyBagInformation?.Properties;
            return new CytefenWebProperties(contextInformation.SiteFullUrl, contextInformation.WebFullUrl, properties);
        }

        public async Task<CytefenWebProperties> GetCytefenSitePropertiesAsync(string url)
        {
            var contextInformationProvider = ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(_clientProvider);
            var propertyBagInformationProvider = CachedWebPropertiesReader.GetOrCreateWebInformationProviderForAzureContextProvider(_clientProvider);
            var contextInformation = await contextInformationProvider.GetContextInformationAsync(url, _cytefenLogger).ConfigureAwait(false);
            // Reads the bag at the site collection's full URL; the returned WebUrl still names the
            // web of the input URL, not the web whose bag was read.
            var webPropertyBagInformation = await propertyBagInformationProvider.GetPropertiesAsync(contextInformation.SiteFullUrl).ConfigureAwait(false);
            var properties = webPropertyBagInformation?.Properties;
            return new CytefenWebProperties(contextInformation.SiteFullUrl, contextInformation.WebFullUrl, properties);
        }
    }
}
