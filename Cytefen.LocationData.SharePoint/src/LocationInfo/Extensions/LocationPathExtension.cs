using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;

namespace Cytefen.LocationData.SharePoint.LocationInfo.Extensions
{
    internal static class LocationPathExtension
    {
        /// <summary>
        /// The breadcrumb of a location: its parents from the site collection root down, then the
        /// location itself. A location of Unknown type knows no parents, so its path is itself.
        /// </summary>
        public static async Task<IReadOnlyList<ILocationInformation>> GetSharePointPath(this SharePointLocationInformation information)
        {
            var path = new List<ILocationInformation>();
            var current = information;
            while (current != null)
            {
                path.Insert(0, current);
                if (current.LocationType == SharePointLocationType.Unknown)
                    break;

                var parent = await current.GetParentLocationInformation().ConfigureAwait(false) as SharePointLocationInformation;
                // A parent with the same URL would repeat forever.
                if (parent != null && string.Equals(parent.LocationUrl?.TrimEnd('/'), current.LocationUrl?.TrimEnd('/'), System.StringComparison.OrdinalIgnoreCase))
                    break;

                current = parent;
            }

            return path;
        }
    }
}
