/*
 * Builds one fixed chain of URL resolvers and hands every lookup to its head. The chain is:
 * site-list cached, folder cached, generic cached, contact, site-list, case, then generic. Each
 * resolver only gets the URL after every earlier one has declined it, so the first match decides
 * the solution. Reordering the chain changes which solution a URL gets. A URL that no resolver
 * accepts yields null.
 */
using System.Threading.Tasks;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.FolderListSolution;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.FolderListSolution.Case;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.FolderListSolution.Contact;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.GenericSolution;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers.SiteListSolution;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Solutions;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.SolutionResolvers
{
    /// <summary>
    /// This is important to keep sortings on resolvers
    /// </summary>
    public class AllSolutionsResolver
    {
        /// <summary>
        /// Head of the chain. Only this resolver is called directly; the rest are reached through
        /// its next links.
        /// </summary>
        private readonly ISolutionInformationResolver _resolver;

        public AllSolutionsResolver(CytefenHttpClientProvider clientProvider, ILogger cytefenLogger)
        {
            _resolver = new CytefenSiteListCachedSolutionResolver(clientProvider, cytefenLogger);
            // BaseSolutionResolver.NextResolver returns the resolver it was given, so each call in
            // this sequence links onto the resolver added just before it.
            _resolver.NextResolver(new CytefenFolderCachedSolutionResolver(clientProvider, cytefenLogger))
                     .NextResolver(new CytefenGenericCachedSolutionResolver(clientProvider, cytefenLogger))
                     .NextResolver(new CytefenContactSolutionResolver(clientProvider, cytefenLogger, null))
                     .NextResolver(new CytefenSiteListSolutionResolver(clientProvider, cytefenLogger))
                     .NextResolver(new CytefenCaseSolutionResolver(clientProvider, cytefenLogger, null))
                     .NextResolver(new CytefenGenericSolutionResolver(clientProvider, cytefenLogger));
        }

        [ItemCanBeNull]
        public async Task<CytefenSolution> GetCytefenSolutionAsync(string url)
        {
            // Returns null when no resolver in the chain accepts the URL, or when the accepting
            // resolver itself produces null.
            return await _resolver.GetSolutionInformationAsync(url).ConfigureAwait(false);
        }
    }
}
