/*
 * Picks the item class for a list location by its type. Folder and ListFolderItem locations become
 * SharePointGenericListFolder containers, and every other type becomes a
 * SharePointGenericListItem.
 */
using Cytefen.LocationData.SharePoint.LocationInfo;

namespace Cytefen.LocationData.SharePoint.List
{
    internal static class SharePointListItemFactory
    {
        /// <summary>
        /// Folders become folder containers; files and list items become plain items.
        /// </summary>
        public static SharePointBaseListItem CreateHandlerItem(SharePointBaseListHandler handler, SharePointLocationInformation itemLocationInformation)
        {
            switch (itemLocationInformation.LocationType)
            {
                case SharePointLocationType.Folder:
                case SharePointLocationType.ListFolderItem:
                    return new SharePointGenericListFolder(handler, itemLocationInformation);
                // Files, list items, and any type not named above all land here.
                default:
                    return new SharePointGenericListItem(handler, itemLocationInformation);
            }
        }
    }
}
