using System.Runtime.CompilerServices;
using Cytefen.HttpClients;
using Cytefen.Migrator.SharePoint.Common.Tools;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.SiteList;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Implementations
{
    /// <summary>
    /// The site list solutions (and the case and contact solutions built on them) per list url, one cache per client provider, keyed by normalized absolute url.
    /// </summary>
    internal class CytefenSiteListSolutionCache : InformationCache<CytefenSiteListSolution>
    {
        private static readonly ConditionalWeakTable<CytefenHttpClientProvider, CytefenSiteListSolutionCache> PerClientProviderCaches =
            new ConditionalWeakTable<CytefenHttpClientProvider, CytefenSiteListSolutionCache>();

        private CytefenSiteListSolutionCache() : base(new MemoryCacheOptions(), UrlNormalization.NormalizeAbsoluteUrlForKeyUsage)
        {
        }

        [NotNull]
        public static CytefenSiteListSolutionCache GetOrCreate([NotNull] CytefenHttpClientProvider clientProvider)
        {
            return PerClientProviderCaches.GetValue(clientProvider, _ => new CytefenSiteListSolutionCache());
        }
    }
}
