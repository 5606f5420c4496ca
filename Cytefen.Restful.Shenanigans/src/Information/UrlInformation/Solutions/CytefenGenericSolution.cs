/*
 * Resolves URL information for a generic solution. It asks the context provider for the site and
 * web of a URL, then checks the URL information cache shared per client provider, keyed by the
 * web's full URL. On a miss it builds a new record and caches it for GlobalCacheTimeToLive. The
 * title comes from the solution itself when the web is the site root, and from a web information
 * lookup otherwise.
 */
using System;
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Information.Context;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Implementations;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.UrlInformation;
using Cytefen.Restful.Shenanigans.Information.Web;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;
using Cytefen.Logging;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions
{
    public class CytefenGenericSolution : CytefenSolution
    {
        /// <summary>
        /// The client provider reaches the context and web providers, and it is also the key that
        /// selects the shared cache instance.
        /// </summary>
        private readonly CytefenHttpClientProvider _clientProvider;

        private readonly ILogger? _cytefenLogger;

        public CytefenGenericSolution(CytefenHttpClientProvider clientProvider, string title, string siteUrl, string webUrl, ILogger? cytefenLogger = null) : base(
            CytefenSolutionType.Generic,
            title,
            siteUrl,
            webUrl)
        {
            this._clientProvider = clientProvider;
            this._cytefenLogger = cytefenLogger;
        }

        public override async Task<UrlInformation.CytefenUrlInformation> GetUrlInformationAsync(string url)
        {
            var contextInformation = await ContextInformationProvider.GetOrCreateContextInformationProvidersForAzureContextProvider(this._clientProvider)
                                                                     .GetContextInformationAsync(url)
                                                                     .ConfigureAwait(false);

            var cache = CytefenUrlInformationCache.GetOrCreate(this._clientProvider);

            // The key is the web URL, not the requested URL, so every URL inside one web hits the
            // same entry. The returned record keeps the Url of whichever request first filled it.
            if (cache.TryGetValue(contextInformation.WebFullUrl, out UrlInformation.CytefenUrlInformation cachedValue))
                return cachedValue;

            var webInfo = this.Title;

            // string.Equals is an exact ordinal match, so a web URL that differs from SiteUrl only
            // by case or a trailing slash still triggers the remote title lookup.
            if(contextInformation.WebFullUrl.Equals(this.SiteUrl) == false)
                webInfo = (await WebOperationProvider.GetOrCreateWebInformationProviderForAzureContextProvider(this._clientProvider)
                                                     .GetWebInformationAsync(contextInformation.WebFullUrl)
                                                     .ConfigureAwait(false)).Title;

            var urlInformation = new CytefenUrlInformationBuilder().WithUrl(url)
                                                                .WithSiteUrl(contextInformation.SiteFullUrl)
                                                                .WithWebUrl(contextInformation.WebFullUrl)
                                                                .WithTitle(webInfo)
                                                                .WithSolutionType(CytefenSolutionType.Generic)
                                                                .Build();

            // The absolute expiry is computed in UTC, 30 days after insertion.
            cache.Add(contextInformation.WebFullUrl, urlInformation, DateTime.UtcNow.Add(GlobalCacheTimeToLive));
            return urlInformation;
        }
    }
}
