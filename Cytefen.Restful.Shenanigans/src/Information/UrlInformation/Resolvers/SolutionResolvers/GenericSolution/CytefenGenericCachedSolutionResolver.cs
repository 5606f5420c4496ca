/*
 * Answers a solution request from the global generic solution cache and, on a miss, hands the url
 * to the next resolver in a chain. It returns null when the chain ends, and makes no network calls
 * itself.
 */
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.GenericSolution
{
    internal class CytefenGenericCachedSolutionResolver : ISolutionInformationResolver
    {
        [NotNull]
        protected readonly CytefenHttpClientProvider ClientProvider;
        [CanBeNull]
        private ISolutionInformationResolver? _next;


        public CytefenGenericCachedSolutionResolver(CytefenHttpClientProvider clientProvider, ILogger? cytefenLogger = null)
        {
            ClientProvider = clientProvider ?? throw new System.ArgumentNullException(nameof(clientProvider));
        }

        public async Task<CytefenSolution?> GetSolutionInformationAsync(string url)
        {
            var resultByCache = await TryGetSolutionInformationByCacheAsync(url).ConfigureAwait(false);

            if (resultByCache != null)
                return resultByCache;

            // Without a next resolver, a cache miss simply yields null.
            if (_next != null)
                return await _next.GetSolutionInformationAsync(url).ConfigureAwait(false);

            return null;
        }

        public ISolutionInformationResolver NextResolver(ISolutionInformationResolver next)
        {
            // Returns the resolver just attached, so a.NextResolver(b).NextResolver(c) sends a
            // miss from a to b and then to c. Calling it again on the same instance replaces the
            // previous next resolver.
            return _next = next;
        }

        public Task<CytefenSolution?> TryGetSolutionInformationByCacheAsync(string url)
        {
            var cytefenGenericSolutionCache = Caching.Implementations.CytefenGenericSolutionCache.GetOrCreate(ClientProvider);
            var cytefenSolution2 = cytefenGenericSolutionCache.TryGetClosestByUrlKey(url);
            // The lookup is synchronous; its result is wrapped in a completed task to fit the
            // async interface.
            return Task.FromResult<CytefenSolution?>(cytefenSolution2);
        }
    }
}
