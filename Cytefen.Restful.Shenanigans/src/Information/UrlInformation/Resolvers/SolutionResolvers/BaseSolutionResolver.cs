/*
 * Base for the links of a resolver chain. Each subclass decides with EvaluateSolutionRulesAsync
 * whether it owns a URL and builds the solution with GetInformationAsync.
 * GetSolutionInformationAsync runs this test, then either answers itself or forwards the URL to
 * the next link. Each instance also gets its own task cache.
 */
using System;
using System.Threading.Tasks;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions;
using Cytefen.Restful.Shenanigans.Tools;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers
{
    internal abstract class BaseSolutionResolver : ISolutionInformationResolver
    {
        /// <summary>
        /// Null until NextResolver is called; a null here marks the end of the chain.
        /// </summary>
        [CanBeNull]
        private ISolutionInformationResolver _next;
        /// <summary>
        /// Created by the field initializer, so each resolver instance owns a separate cache that
        /// is not shared with other links.
        /// </summary>
        [NotNull]
        protected readonly IAppCache TaskCache = CachingHelpers.CreateIsolatedMemoryAppCache();

        /// <summary>
        /// Lifetimes provided for subclasses; this class does not read either of them itself.
        /// </summary>
        protected static readonly TimeSpan TaskCacheTimeToLive = TimeSpan.FromMinutes(5);
        protected static readonly TimeSpan GlobalCacheTimeToLive = TimeSpan.FromDays(365);

        /// <summary>
        /// Evaluate if this solution resolver should resolve cytefen solution
        /// </summary>
        internal abstract Task<bool> EvaluateSolutionRulesAsync(string url);

        /// <summary>
        /// Create cytefen solution
        /// </summary>
        internal abstract Task<CytefenSolution> GetInformationAsync(string url);

        /// <summary>
        /// Next resolver in chain of resolvers
        /// </summary>
        public ISolutionInformationResolver NextResolver(ISolutionInformationResolver next)
        {
            // The assignment's value is the argument, which allows chained calls. Calling this
            // again replaces the existing link instead of appending after it.
            return _next = next;
        }

        public async Task<CytefenSolution> GetSolutionInformationAsync(string url)
        {
            // Once the rules match, this resolver's result is returned even if it is null. The
            // next link is not consulted in that case.
            if (await EvaluateSolutionRulesAsync(url).ConfigureAwait(false))
            {
                return await GetInformationAsync(url).ConfigureAwait(false);
            }
            if (_next != null)
            {
                return await _next.GetSolutionInformationAsync(url).ConfigureAwait(false);
            }
            // Reached only at the end of the chain when no link matched.
            return null;
        }
    }
}
