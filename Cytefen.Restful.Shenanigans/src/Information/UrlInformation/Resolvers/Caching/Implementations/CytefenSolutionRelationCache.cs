/*
 * Gives each CytefenHttpClientProvider its own cache of CytefenSolutionRelation values. The
 * constructor is private, so GetOrCreate is the only way to get one, and it files each new cache
 * in a static weak table against its provider.
 */
using System.Runtime.CompilerServices;
using Cytefen.HttpClients;
using Cytefen.Migrator.SharePoint.Common.Tools;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Implementations
{
    /// <summary>
    /// Which solution list a site collection url belongs to, one cache per client provider, keyed by normalized absolute url.
    /// </summary>
    internal class CytefenSolutionRelationCache : InformationCache<CytefenSolutionRelation>
    {
        /// <summary>
        /// Holds each provider weakly, so a cache stays reachable only while its provider does and
        /// is collected along with it.
        /// </summary>
        private static readonly ConditionalWeakTable<CytefenHttpClientProvider, CytefenSolutionRelationCache> PerClientProviderCaches =
            new ConditionalWeakTable<CytefenHttpClientProvider, CytefenSolutionRelationCache>();

        private CytefenSolutionRelationCache() : base(new MemoryCacheOptions(), UrlNormalization.NormalizeAbsoluteUrlForKeyUsage)
        {
        }

        [NotNull]
        public static CytefenSolutionRelationCache GetOrCreate([NotNull] CytefenHttpClientProvider clientProvider)
        {
            // Concurrent first calls for the same provider all get back the same cache instance.
            return PerClientProviderCaches.GetValue(clientProvider, _ => new CytefenSolutionRelationCache());
        }
    }
}
