/*
 * Builds list or library locations, either by parsing a URL below a known web or from list
 * metadata fetched for a web. In both cases the list root URL is used as the location, list and
 * folder URL, and the id is -1.
 */
using System;
using System.Collections.Generic;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.Tools;
using Cytefen.Restful.Shenanigans.Information.List;
using BaseType = Cytefen.SharePoint.Abstractions.Model.Lists.ListBaseType;

namespace Cytefen.LocationData.SharePoint.LocationInfo.Extensions
{
    internal static class ListLocation
    {
        private const string ListUrlPrefix = "/Lists/";
        public static SharePointLocationInformation CreateListLocationInfoByUrl(string siteUrl, string webUrl, string url)
        {
            var webRelativeUrl = url.Substring(webUrl.Length);

            // Only a bare "/" remainder is rejected here; an empty remainder falls through and
            // yields webUrl + "/".
            if (webRelativeUrl.Equals("/"))
            {
                throw new Exception($"Specified Url {webUrl} is not a valid list location");
            }
            
            var type = SharePointLocationType.Library;
            string listUrl;
            string parentListUrl;
            // The prefix match ignores case, but the rebuilt URL always uses the "/Lists/" casing.
            if (webRelativeUrl.StartsWith(ListUrlPrefix, StringComparison.CurrentCultureIgnoreCase))
            {
                parentListUrl = webRelativeUrl.Substring(ListUrlPrefix.Length);
                type = SharePointLocationType.List;
                // Only the first segment after the prefix names the list, so deeper folder
                // segments are dropped.
                if (parentListUrl.Contains("/"))
                {
                    parentListUrl = parentListUrl.Substring(0, parentListUrl.IndexOf("/", StringComparison.CurrentCultureIgnoreCase));
                    listUrl = webUrl + ListUrlPrefix+ parentListUrl;
                }
                else
                {
                    listUrl = webUrl + ListUrlPrefix+ parentListUrl;
                }               
            }
            else
            {
                parentListUrl = webRelativeUrl.TrimStart(new char[]{'/'});
                if (parentListUrl.Contains("/"))
                {
                    parentListUrl = parentListUrl.Substring(0, parentListUrl.IndexOf("/", StringComparison.CurrentCultureIgnoreCase));
                }
                listUrl = webUrl + "/" + parentListUrl;
            }
            
            return new SharePointLocationInformation(type, listUrl, siteUrl, webUrl, listUrl, listUrl, -1);
        }
        
        internal static SharePointLocationInformation CreateListLocationInfoBySharePointLocationInfoAndListInformation(this SharePointLocationInformation locationInformation, ListInformation listInformation)
        {
            // The root folder's server-relative URL is made absolute with the authority of the web
            // URL.
            var listUrl = UrlHelperMethods.GetAuthority(locationInformation.WebUrl) + listInformation.RootFolder.ServerRelativeUrl;
            var parentListUrl = locationInformation.WebUrl;
            SharePointLocationType type;
            if ((BaseType)listInformation.BaseType == BaseType.DocumentLibrary)
            {
                type = SharePointLocationType.Library;
            }
            else
            {
                type = SharePointLocationType.List;
            }
            // The source location's WebUrl becomes the web URL of the new list location.
            return new SharePointLocationInformation(type, listUrl, locationInformation.SiteUrl, parentListUrl, listUrl, listUrl, -1);
        }
    }
}
