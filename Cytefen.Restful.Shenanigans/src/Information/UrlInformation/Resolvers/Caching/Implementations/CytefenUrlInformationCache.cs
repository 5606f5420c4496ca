/*
 * Makes one cache of CytefenUrlInformation values per CytefenHttpClientProvider on the first
 * GetOrCreate call, and hands it back on every later call with that provider instance.
 */
using System.Runtime.CompilerServices;
using Cytefen.HttpClients;
using Cytefen.Migrator.SharePoint.Common.Tools;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.UrlInformation;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Implementations
{
    /// <summary>
    /// The url information found per web or list url, one cache per client provider, keyed by normalized absolute url.
    /// </summary>
    internal class CytefenUrlInformationCache : InformationCache<CytefenUrlInformation>
    {
        private static readonly ConditionalWeakTable<CytefenHttpClientProvider, CytefenUrlInformationCache> PerClientProviderCaches =
            new ConditionalWeakTable<CytefenHttpClientProvider, CytefenUrlInformationCache>();

        /// <summary>
        /// Private, so instances come only from GetOrCreate; default MemoryCacheOptions set no
        /// SizeLimit.
        /// </summary>
        private CytefenUrlInformationCache() : base(new MemoryCacheOptions(), UrlNormalization.NormalizeAbsoluteUrlForKeyUsage)
        {
        }

        [NotNull]
        public static CytefenUrlInformationCache GetOrCreate([NotNull] CytefenHttpClientProvider clientProvider)
        {
            // The weak table matches providers by reference, not by equality, and keeps the cache
            // alive only as long as its provider.
            return PerClientProviderCaches.GetValue(clientProvider, _ => new CytefenUrlInformationCache());
        }
    }
}
