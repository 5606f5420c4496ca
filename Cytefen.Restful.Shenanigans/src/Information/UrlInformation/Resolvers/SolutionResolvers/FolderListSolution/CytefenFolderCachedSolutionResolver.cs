using System.Linq;

using JetBrains.Annotations;

using Microsoft.Extensions.Caching.Memory;

using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Implementations;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.FolderListSolution;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteListSolution;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions.FolderList;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.FolderListSolution
{
    /// <summary>
    ///     Represents the solution resolver used to resolve a CytefenFolder solution using cached information.
    /// </summary>
    internal class CytefenFolderCachedSolutionResolver : CytefenSiteListCachedSolutionResolver
    {
        /// <summary>
        /// The client provider goes to the base class and is later used to get or create the folder
        /// solution cache, so it decides which cached entries this resolver can see. The logger may
        /// be left out.
        /// </summary>
        public CytefenFolderCachedSolutionResolver([NotNull] CytefenHttpClientProvider clientProvider, ILogger cytefenLogger = null) : base(clientProvider, cytefenLogger) { }

        /// <inheritdoc />
        protected override CytefenSolution GetSolutionInformationByListUrl(string listUrl)
        {
            // Attempt to pull from the cache.
            var cytefenFolderCache = CytefenFolderSolutionCache.GetOrCreate(ClientProvider);

            // Return nothing if there was none in the cache.
            if (!cytefenFolderCache.TryGetValue(listUrl, out CytefenFolderSolution folderSolution))
                return null;

            // Reached only on a cache hit. The folder solution is returned as the base solution
            // type, and no request is made here.
            return folderSolution;
        }
    }
}
