/*
 * GetOrCreate hands out a single folder solution cache per client provider, building it on the
 * first call and returning the stored instance to later and concurrent callers. The base cache
 * receives default MemoryCacheOptions and the absolute-url normalization method.
 */
using System.Runtime.CompilerServices;
using Cytefen.HttpClients;
using Cytefen.Migrator.SharePoint.Common.Tools;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.FolderList;
using JetBrains.Annotations;
using Microsoft.Extensions.Caching.Memory;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Implementations
{
    /// <summary>
    /// The folder list solutions per list url, one cache per client provider, keyed by normalized absolute url.
    /// </summary>
    internal class CytefenFolderSolutionCache : InformationCache<CytefenFolderSolution>
    {
        /// <summary>
        /// Weak keys let a cache be collected together with its client provider. The private
        /// constructor makes GetOrCreate the only way to get one.
        /// </summary>
        private static readonly ConditionalWeakTable<CytefenHttpClientProvider, CytefenFolderSolutionCache> PerClientProviderCaches =
            new ConditionalWeakTable<CytefenHttpClientProvider, CytefenFolderSolutionCache>();

        private CytefenFolderSolutionCache() : base(new MemoryCacheOptions(), UrlNormalization.NormalizeAbsoluteUrlForKeyUsage)
        {
        }

        [NotNull]
        public static CytefenFolderSolutionCache GetOrCreate([NotNull] CytefenHttpClientProvider clientProvider)
        {
            return PerClientProviderCaches.GetValue(clientProvider, _ => new CytefenFolderSolutionCache());
        }
    }
}
