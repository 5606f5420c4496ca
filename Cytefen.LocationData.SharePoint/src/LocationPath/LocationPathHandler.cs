/*
 * Builds the path of a SharePoint location as a list of items. Each location returned by
 * GetSharePointPath becomes a LocationPathItem that shares this handler's data source, in the same
 * order GetSharePointPath returns them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location.Path;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.LocationInfo.Extensions;

namespace Cytefen.LocationData.SharePoint.LocationPath
{
    internal class LocationPathHandler
    {
        private readonly SharePointDataSource _dataSource;

        public LocationPathHandler(SharePointDataSource dataSource)
        {
            _dataSource = dataSource;
        }

        public async Task<IReadOnlyList<ILocationPathItem>> GetLocationPath(SharePointLocationInformation information)
        {
            var pathItems =
                (await information.GetSharePointPath().ConfigureAwait(false))
                .Select(info => new LocationPathItem(_dataSource, info as SharePointLocationInformation)).ToList();

            return pathItems;
        }
    }
}
