/*
 * Computes the parent of a location one level up the SharePoint hierarchy. GetParentUrl removes
 * the last path segment, skips a "/lists" segment, and folds the segment above a subsite into the
 * server root. CreateParentLocationInformation then compares the result with the child's ListUrl
 * to classify it as a folder, a list or library, or a web. A location that is already the bare
 * authority has no parent and yields null.
 */
using System;
using Cytefen.LocationData.SharePoint.LocationInfo;
using Cytefen.LocationData.SharePoint.Tools;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.LocationInfo.Extensions
{
    internal static class ParentLocationExtension
    {
        private const string ListsPrefix = "/lists";

        internal static SharePointLocationInformation CreateParentLocationInformation(this SharePointLocationInformation location)
        {
            var (parentUrl, containerWebUrl) = GetParentUrl(location);
            // A location built from a URL alone yields a parent in the same URL-only form.
            if (location.LocationType == SharePointLocationType.Unknown)
            {
                return new SharePointLocationInformation(parentUrl);
            }
            if (parentUrl == null)
            {
                return null;
            }

            // A parent URL longer than the list URL still lies inside the list, so it becomes a
            // folder of that list.
            if (location.ListUrl.Length > 0 && parentUrl.Length > location.ListUrl.Length)
            {
                return new SharePointLocationInformation(SharePointLocationType.Folder, parentUrl, containerWebUrl,
                    location.WebUrl, location.ListUrl, parentUrl);
            }
            // When the parent is the list root itself, a ListUrl under WebUrl + "/lists/" marks a
            // generic list and anything else marks a library.
            if (location.ListUrl.Length > 0 && parentUrl.Equals(location.ListUrl, StringComparison.CurrentCultureIgnoreCase))
            {
                return new SharePointLocationInformation(
                    location.ListUrl.StartsWith(location.WebUrl + "/lists/", StringComparison.CurrentCultureIgnoreCase)
                        ? SharePointLocationType.List
                        : SharePointLocationType.Library, parentUrl, containerWebUrl, location.WebUrl, location.ListUrl,
                    location.ListUrl);
            }
            
            // Anything above the list is treated as a web with no list, using the parent URL as
            // both web and folder URL.
            return new SharePointLocationInformation(SharePointLocationType.Web, parentUrl, containerWebUrl, parentUrl, "", parentUrl);
        }
        
        /// <summary>
        /// Returns the parent URL and the site URL to give the parent, both without a trailing
        /// slash, or two nulls when the location is already the bare authority.
        /// </summary>
        private static (string parentUrl, string containerWebUrl) GetParentUrl(SharePointLocationInformation locationInformation)
        {
            // SiteUrl may be null for locations built from a URL alone.
            var containerWebUrl = locationInformation.SiteUrl?.TrimEnd('/');
            var siteCollectionUrl = UrlHelperMethods.GetAuthority(locationInformation.LocationUrl).TrimEnd('/');
            var locationUrl = locationInformation.LocationUrl.TrimEnd('/');
            if (locationUrl.Equals(siteCollectionUrl))
            {
                return (null, null);
            }
            
            var parentUrl = locationUrl.Substring(0, locationUrl.LastIndexOf("/", StringComparison.Ordinal));
            if (parentUrl.EndsWith(ListsPrefix, StringComparison.CurrentCultureIgnoreCase))
            {
                //remove lists from the parentUrl
                parentUrl = parentUrl.Substring(0, parentUrl.Length - ListsPrefix.Length);
            }

            if (!string.IsNullOrWhiteSpace(containerWebUrl) && !containerWebUrl.Equals(siteCollectionUrl, StringComparison.CurrentCultureIgnoreCase))
            {
                var parentWebUrl = containerWebUrl.Substring(0, containerWebUrl.LastIndexOf('/'));
                if (parentUrl.Equals(parentWebUrl, StringComparison.CurrentCultureIgnoreCase))
                {
                    //Parent is the module level.
                    parentUrl = siteCollectionUrl;
                    containerWebUrl = siteCollectionUrl;
                }
            }
            
            parentUrl = parentUrl.TrimEnd('/');
            return (parentUrl, containerWebUrl);
        }
    }
}
