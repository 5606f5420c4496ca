/*
 * Abstract base for solutions. The constructor rejects null or whitespace site and web URLs.
 * Subclasses implement GetUrlInformationAsync using the shared time-to-live values and a
 * per-instance task cache.
 */
using System;
using System.Threading.Tasks;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.UrlInformation;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model.CytefenUrlInformation;
using CommunityToolkit.Diagnostics;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions
{
    public abstract class CytefenSolution : ICytefenSolution
    {
        /// <summary>
        /// Lifetime that subclasses give to entries they put in TaskCache.
        /// </summary>
        protected static readonly TimeSpan TaskCacheTimeToLive = TimeSpan.FromMinutes(15);

        /// <summary>
        /// Absolute lifetime that subclasses give to entries in the shared URL information cache.
        /// </summary>
        protected static readonly TimeSpan GlobalCacheTimeToLive = TimeSpan.FromDays(30);

        /// <summary>
        /// Created once per solution instance, so entries here are not shared between solution
        /// objects.
        /// </summary>
        [NotNull]
        protected readonly IAppCache TaskCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        protected CytefenSolution(CytefenSolutionType solutionType, string? title, [NotNull] string siteUrl, [NotNull] string webUrl)
        {
            Guard.IsNotNullOrWhiteSpace(siteUrl, nameof(siteUrl));
            Guard.IsNotNullOrWhiteSpace(webUrl, nameof(webUrl));

            this.SolutionType = solutionType;
            this.Title = title;
            this.SiteUrl = siteUrl;
            this.WebUrl = webUrl;
        }

        [ItemNotNull]
        [NotNull]
        [Pure]
        public abstract Task<UrlInformation.CytefenUrlInformation> GetUrlInformationAsync([NotNull] string url);

        public CytefenSolutionType SolutionType { get; }

        public string? Title { get; }

        public string SiteUrl { get; }

        public string WebUrl { get; }
    }
}
