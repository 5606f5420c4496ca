/*
 * Holds the URLs that place a SharePoint object, along with its type and item id, and finds its
 * parent through the ParentLocationExtension methods. Fully typed instances come from the
 * extension factories and the serializer. The public URL-only form carries just LocationUrl.
 */
using System;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.SharePoint.LocationInfo.Extensions;
using Cytefen.LocationData.SharePoint.Tools;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.LocationInfo
{
    public class SharePointLocationInformation: ILocationInformation
    {
        /// <summary>
        /// Returned by Type for every instance, and written by the serializer as the Type
        /// attribute.
        /// </summary>
        private const string LocationTypeValue = "SharePoint";
        public string LocationUrl { get; internal set; }
        public string WebUrl { get; internal set; }
        public string SiteUrl { get; internal set; }
        public string ListUrl { get; internal set; }
        public string FolderUrl { get; internal set; }
        public int Id { get; internal set; }
        public Guid WebId { get; internal set; }
        public string Type => LocationTypeValue;
        public SharePointLocationType LocationType { get; }
        
        /// <summary>
        /// The argument order is type, location, site, web, list, folder, id. Callers pass these
        /// positionally, so swapping two strings goes unnoticed.
        /// </summary>
        internal SharePointLocationInformation(
            SharePointLocationType locationType, 
            string locationUrl, 
            string siteUrl, 
            string webUrl, 
            string listUrl = "",
            string folderUrl = "", 
            int id = -1)
        {
            LocationUrl = locationUrl ;
            WebUrl = webUrl;
            SiteUrl = siteUrl;
            ListUrl = listUrl;
            FolderUrl = folderUrl;
            LocationType = locationType;
            Id = id;
        }
        
        /// <summary>
        /// Rejects relative URLs. All other properties keep their defaults, so LocationType is the
        /// enum's default value and SiteUrl, WebUrl and ListUrl are null.
        /// </summary>
        public SharePointLocationInformation(string url)
        {
            if (!url.IsAbsoluteUrl())
            {
                throw new ArgumentException($"{url} is not supported. Only absolute url are supported");
            }
            
            LocationUrl = (string)new CytefenUrl(url);
        }

        /// <summary>
        /// Runs synchronously. The result can be null, as when a typed location is already at the
        /// bare authority.
        /// </summary>
        public Task<ILocationInformation> GetParentLocationInformation()
        {
            return Task.FromResult(((ILocationInformation) this.CreateParentLocationInformation()));
        }
    }
}
