/*
 * Builds the location of one list item from the location of its containing list plus the item's
 * metadata. The item URL is the authority of the list's SiteUrl joined to the server-relative
 * FileRef. The type comes from the content type id, and the folder URL is chosen by that type.
 */
using System;
using System.Collections.Generic;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.Tools;
using Cytefen.Restful.Shenanigans;
using Cytefen.Restful.Shenanigans.Information.Item;

namespace Cytefen.LocationData.SharePoint.LocationInfo.Extensions
{
    internal static class ListItemLocation
    {
        public static SharePointLocationInformation CreateNewByItemInformationWithMetadata(this SharePointLocationInformation listLocationInformation, ItemInformationWithMetadata item)
        {
            var authority = UrlHelperMethods.GetAuthority(listLocationInformation.SiteUrl);
            var url = authority + item.FileRef;
            var type = SharePointLocationTypes.GetLocationTypeByContentTypeId(item.ContentTypeId);

            
            string folderUrl;

            switch (type)
            {
                case SharePointLocationType.Folder:
                    folderUrl = authority + item.FileRef;
                    // A folder inside a generic list becomes ListFolderItem, while a folder inside
                    // a library stays Folder.
                    if (listLocationInformation.LocationType == SharePointLocationType.List)
                    {
                        type = SharePointLocationType.ListFolderItem;
                    }
                    break;
                case SharePointLocationType.File:
                    // Cuts FileRef at its last slash, e.g. "/sites/a/Docs/x/f.docx" gives
                    // "/sites/a/Docs/x". FileRef must contain a slash, or Substring throws.
                    var parentFolder = item.FileRef.Substring(0, item.FileRef.LastIndexOf("/", StringComparison.CurrentCultureIgnoreCase));
                    folderUrl = authority + parentFolder ; //by definition
                    break;
                default:
                    // Plain list items keep the folder URL of the list location they came from.
                    folderUrl = listLocationInformation.FolderUrl;
                    break;
            }

            return new SharePointLocationInformation(type, url, listLocationInformation.SiteUrl,listLocationInformation.WebUrl, listLocationInformation.ListUrl, folderUrl, item.Id);
        }
    }
}
