/*
 * Lets callers reach the operation providers by calling straight on a CytefenHttpClientProvider.
 * Each method only forwards to the matching provider's static GetOrCreate method, and that method
 * decides whether an instance is shared.
 */
using Cytefen.HttpClients;
using Cytefen.Restful.Shenanigans.Information.File;
using Cytefen.Restful.Shenanigans.Information.Folder;
using Cytefen.Restful.Shenanigans.Information.Item;

namespace Cytefen.LocationData.SharePoint.Tools
{
    /// <summary>
    /// The REST client's shared operation providers, reached from the client provider they are
    /// cached for.
    /// </summary>
    internal static class OperationProviderExtensions
    {
        public static ItemOperationProvider GetOrCreateItemInformationProvidersForAzureContextProvider(this CytefenHttpClientProvider httpClientProvider)
            => ItemOperationProvider.GetOrCreateItemInformationProvidersForAzureContextProvider(httpClientProvider);

        public static FolderOperationProvider GetOrCreateFolderInformationProviderForAzureContextProvider(this CytefenHttpClientProvider httpClientProvider)
            => FolderOperationProvider.GetOrCreateFolderInformationProviderForAzureContextProvider(httpClientProvider);

        /// <summary>
        /// Unlike the item and folder lookups, which use the factories named for the Azure context
        /// provider, this one forwards to the factory named for the client provider.
        /// </summary>
        public static FileOperationProvider GetOrCreateFileOperationProviderForClientProvider(this CytefenHttpClientProvider httpClientProvider)
            => FileOperationProvider.GetOrCreateFileOperationProviderForClientProvider(httpClientProvider);
    }
}
