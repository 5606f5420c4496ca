/*
 * Turns one search result row into a location according to its ContentClass, which groups webs,
 * documents, libraries, lists and list items. Defaults are set first: Unknown type, Path as
 * location and folder URL, SpWebUrl (or SpSiteUrl when that is blank) as web URL, and id -1. Each
 * case then overrides only what differs. Rows with a blank ContentClass give null.
 */
using System;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.Search;

namespace Cytefen.LocationData.SharePoint.LocationInfo.Extensions
{
    internal static class SearchLocation
    {
        private const string ContentTypeFolder = "0x0120";
        private const string ListsPrefix = "/lists/";

        public static SharePointLocationInformation CreateNewBySearchInformation(this SearchResultRow row)
        {
            if (string.IsNullOrWhiteSpace(row.ContentClass))
            {
                return null;
            }
            
            var type = SharePointLocationType.Unknown;
            var listUrl = string.Empty;
            var locationUrl = row.Path;
            // This value is passed to the constructor as the web URL, so every case that changes
            // it changes WebUrl.
            var parentUrl = string.IsNullOrWhiteSpace(row.SpWebUrl) ? row.SpSiteUrl : row.SpWebUrl;
            var folderUrl = row.Path;
            var id = -1;
            
            switch (row.ContentClass)
            {
                // ContentClass matching is exact and case-sensitive.
                case "STS_Web":
                case "STS_Site":
                    type = SharePointLocationType.Web;
                    // A web or site is treated as its own web.
                    parentUrl = row.Path;
                    break;
                case "STS_ListItem_DocumentLibrary":
                case "STS_ListItem_MySiteDocumentLibrary":
                case "STS_Document":
                case "STS_ListItem_WebPageLibrary":
                    type = SharePointLocationType.File;
                    // Files get no folder URL, while folders detected by content type keep their
                    // Path as folder URL.
                    folderUrl = string.Empty;
                    // A null ContentTypeId leaves the row typed as File.
                    if (row.ContentTypeId?.StartsWith(ContentTypeFolder, StringComparison.CurrentCultureIgnoreCase) ?? false)
                    {
                        type= SharePointLocationType.Folder;
                        folderUrl = row.Path;
                    }
                    id = row.ListItemId;
                    break;
                case "STS_List_DocumentLibrary":
                case "STS_List_MySiteDocumentLibrary":
                case "STS_List_WebPageLibrary":
                case "STS_List_PictureLibrary":
                case "STS_List_XMLForm":
                    // Libraries use ListUrl as the location, list and folder URL. When ListUrl is
                    // blank, all three stay blank and the web URL keeps its default.
                    type = SharePointLocationType.Library;
                    listUrl = row.ListUrl;
                    locationUrl = row.ListUrl;
                    folderUrl = row.ListUrl;
                    if (!string.IsNullOrWhiteSpace(row.ListUrl))
                    {
                        parentUrl = row.ListUrl.Substring(0, row.ListUrl.LastIndexOf("/", StringComparison.Ordinal));
                    }
                    break;
                
                case "STS_List_DiscussionBoard":
                case "STS_List_Announcements":
                case "STS_List_IssueTracking":
                case "STS_List_Events":
                case "STS_List_Survey":
                case "STS_List_Links":
                case "STS_List_Tasks":
                case "STS_List_Contacts":
                case "STS_List_GanttTasks":
                case "STS_List_GenericList":
                    type = SharePointLocationType.List;
                    listUrl = row.ListUrl;
                    locationUrl = row.ListUrl;
                    folderUrl = row.ListUrl;
                    if (!string.IsNullOrWhiteSpace(row.ListUrl) && row.ListUrl.IndexOf(ListsPrefix, StringComparison.CurrentCultureIgnoreCase) > 0)
                    {
                        parentUrl = row.ListUrl.Substring(0, row.ListUrl.LastIndexOf(ListsPrefix, StringComparison.CurrentCultureIgnoreCase));
                    }
                    break;
                case "STS_ListItem_DiscussionBoard":
                case "STS_ListItem_GenericList":
                case "STS_ListItem_GanttTasks":
                case "STS_ListItem_Events":
                case "STS_ListItem_Survey":
                case "STS_ListItem_Announcements":
                case "STS_ListItem_IssueTracking":
                case "STS_ListItem_Links":
                case "STS_ListItem_Tasks":
                case "STS_ListItem_Contacts":
                    // List items keep Path as the location and folder URL, store Path as the list
                    // URL, and keep id -1.
                    type = SharePointLocationType.ListItem;
                    listUrl = row.Path;
                    break;
                default:
                    // Unrecognised classes still produce an Unknown location at Path rather than
                    // null.
                    folderUrl = string.Empty;
                    break;
            }

            return new SharePointLocationInformation(type, locationUrl, row.SpSiteUrl, parentUrl, listUrl, folderUrl, id);
        }
    }
}
