/*
 * Represents one step of a location path and resolves its display title. Folders take the last
 * segment of their folder URL. Webs, lists and libraries check the data source's title cache first
 * and fall back to loading the container location. All other types have no title.
 */
using System;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Location.Path;
using Cytefen.LocationData.SharePoint.LocationInfo;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.LocationPath
{
    internal class LocationPathItem : ILocationPathItem
    {
        private readonly SharePointDataSource _dataSource;

        public LocationPathItem([NotNull] SharePointDataSource dataSource, [NotNull] SharePointLocationInformation sharePointLocationInformation)
        {
            _dataSource = dataSource;
            SharePointLocationInformation = sharePointLocationInformation;
        }
        
        public ILocationInformation LocationInformation => SharePointLocationInformation;
              
        private SharePointLocationInformation SharePointLocationInformation { get; }
        
        public async Task<string> GetTitle()
        {
            switch (SharePointLocationInformation.LocationType)
            {
                case SharePointLocationType.Folder:
                case SharePointLocationType.ListFolderItem:
                    // E.g. ".../Docs/Reports" gives "Reports". A URL without a slash is returned
                    // whole, because -1 + 1 is 0.
                    return SharePointLocationInformation.FolderUrl.Substring(
                        SharePointLocationInformation.FolderUrl.LastIndexOf("/", StringComparison.Ordinal) + 1);
                case SharePointLocationType.Web:
                case SharePointLocationType.List:
                case SharePointLocationType.Library:

                    // The cache is keyed by LocationUrl, and a blank cached title counts as a
                    // miss.
                    var title = _dataSource.SchemaProvider.LocationTitleCache.GetLocationTitleFromCache(SharePointLocationInformation.LocationUrl);
                    if (!string.IsNullOrWhiteSpace(title))
                    {
                        return title;
                    }
                    
                    // Awaits the container lookup first, then awaits that location's own title
                    // call.
                    return await (await _dataSource.GetContainerLocation(SharePointLocationInformation).ConfigureAwait(false)).GetTitle().ConfigureAwait(false);
                default:
                    // Files, list items and any other remaining types get an empty title.
                    return string.Empty;
            }                      
        }
    }
}
