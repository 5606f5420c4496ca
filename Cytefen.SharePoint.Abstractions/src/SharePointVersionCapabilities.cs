using System;
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions
{
    /// <summary>
    /// The capabilities of this SharePoint version
    /// </summary>
    [PublicAPI]
    public static class SharePointVersionCapabilities
    {
        /// <summary>
        /// The minimum version of SharePoint that is needed to enable retrieving resources by path (instead of always
        /// retrieving them by Guid) 
        /// </summary>
        public static Version MinimumVersionForResourcePaths { get; } = new Version(16, 0, 8000);

        /// <summary>
        /// The minimum version of SharePoint that is needed to enable retrieving resources by URL 
        /// </summary>
        public static Version MinimumVersionForGetByUrl { get; } = new Version(16, 0, 4756);
    }
}
