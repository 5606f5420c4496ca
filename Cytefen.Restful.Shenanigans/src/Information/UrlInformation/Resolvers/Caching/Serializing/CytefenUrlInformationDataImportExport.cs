/*
 * Moves the contents of five caches into and out of one CytefenUrlInformationData object, getting
 * each cache through GetOrCreate with the same client provider. Import reads each list of the data
 * into its cache, and Export reads each cache back into the matching list. Both directions use the
 * two-way mappers: the single-argument Map overload for export, and for three caches a lambda that
 * also passes the client provider and logger when rebuilding solutions on import.
 */
using System.Collections.Generic;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Implementations;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Items;
using Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing.Mappers;

namespace Cytefen.Restful.Shenanigans.Information.UrlInformation.Resolvers.Caching.Serializing
{
    internal class CytefenUrlInformationDataImportExport
    {
        /// <summary>
        /// A null list in the data is replaced by an empty one, so a missing section adds nothing
        /// instead of throwing in InformationCache.Import. Items are added on top of whatever the
        /// caches already hold; nothing is cleared first.
        /// </summary>
        public static void Import(CytefenUrlInformationData data, CytefenHttpClientProvider clientProvider, ILogger? cytefenLogger = null)
        {
            CytefenUrlInformationCache.GetOrCreate(clientProvider)
                                   .Import(data.CytefenUrlInformationItems ?? new List<CytefenUrlInformationItem>(), CytefenUrlInformationItemMapper.Map);

            // Solution objects need the client provider and logger to be rebuilt, so these mappers
            // are wrapped in lambdas; the URL information and relation mappers take the item
            // alone.
            CytefenSiteListSolutionCache.GetOrCreate(clientProvider)
                                     .Import(data.CytefenSiteListSolutionInformationItems ?? new List<CytefenSiteListSolutionInformationItem>(),
                                             solutionItem => CytefenSiteListInformationMapper.Map(solutionItem, clientProvider, cytefenLogger));

            CytefenFolderSolutionCache.GetOrCreate(clientProvider)
                                   .Import(data.CytefenFolderSolutionInformationItems ?? new List<CytefenFolderSolutionInformationItem>(),
                                           solutionItem => CytefenFolderSolutionInformationMapper.Map(solutionItem, clientProvider, cytefenLogger));

            CytefenSolutionRelationCache.GetOrCreate(clientProvider)
                                     .Import(data.CytefenSolutionInformationRelationItems ?? new List<CytefenSolutionInformationRelationItem>(),
                                             CytefenSolutionRelationMapper.Map);

            CytefenGenericSolutionCache.GetOrCreate(clientProvider)
                                    .Import(data.CytefenGenericSolutionInformationItems ?? new List<CytefenGenericSolutionInformationItem>(),
                                            solutionItem => CytefenGenericSolutionInformationMapper.Map(solutionItem, clientProvider, cytefenLogger));
        }

        /// <summary>
        /// Each list holds every entry its cache has at the time of the call, with key and UTC
        /// expiry set by InformationCache.Export, and the returned object can be fed back to
        /// Import.
        /// </summary>
        public static CytefenUrlInformationData Export(CytefenHttpClientProvider clientProvider)
        {
            var urlInformation = CytefenUrlInformationCache.GetOrCreate(clientProvider).Export(CytefenUrlInformationItemMapper.Map);
            var siteListSolutionInformation = CytefenSiteListSolutionCache.GetOrCreate(clientProvider).Export(CytefenSiteListInformationMapper.Map);
            var folderSolutionInformationData = CytefenFolderSolutionCache.GetOrCreate(clientProvider).Export(CytefenFolderSolutionInformationMapper.Map);
            var cytefenSolutionRelations = CytefenSolutionRelationCache.GetOrCreate(clientProvider).Export(CytefenSolutionRelationMapper.Map);
            var genericSolutionCache = CytefenGenericSolutionCache.GetOrCreate(clientProvider).Export(CytefenGenericSolutionInformationMapper.Map);

            return new CytefenUrlInformationData
                   {
                       CytefenUrlInformationItems = urlInformation,
                       CytefenSiteListSolutionInformationItems = siteListSolutionInformation,
                       CytefenFolderSolutionInformationItems = folderSolutionInformationData,
                       CytefenSolutionInformationRelationItems = cytefenSolutionRelations,
                       CytefenGenericSolutionInformationItems = genericSolutionCache
                   };
        }
    }
}
