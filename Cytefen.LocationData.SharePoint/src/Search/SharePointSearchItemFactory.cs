/*
 * Chooses the search item class that fits a result's location type.
 */
using System;
using Cytefen.LocationData.SharePoint.LocationInfo;

namespace Cytefen.LocationData.SharePoint.Search
{
    internal class SharePointSearchItemFactory
    {
        /// <summary>
        /// Webs, lists, libraries, folders and list folder items become SharePointSearchContainer,
        /// files and list items become SharePointSearchItem, and any other type, Unknown included,
        /// throws NotSupportedException; SharePointSearchHandler drops Unknown before calling.
        /// </summary>
        public static SharePointSearchBaseItem CreateHandlerItem(SharePointSearchHandler handler, SharePointLocationInformation searchLocationInformation)
        {
            switch (searchLocationInformation.LocationType)
            {
                case SharePointLocationType.Web:
                case SharePointLocationType.List:
                case SharePointLocationType.Library:
                case SharePointLocationType.Folder:
                case SharePointLocationType.ListFolderItem:
                    return new SharePointSearchContainer(handler, searchLocationInformation);
                case SharePointLocationType.File:
                case SharePointLocationType.ListItem:
                    return new SharePointSearchItem(handler, searchLocationInformation);
                default:
                    throw new NotSupportedException($"Location type {searchLocationInformation.LocationType} not supported.");
            }
        }
    }
}
