/*
 * Maps location types to the names written by the serializer, and derives a type from a SharePoint
 * content type id by its prefix.
 */
using System.Collections.Generic;

namespace Cytefen.LocationData.SharePoint.LocationInfo
{
    internal class SharePointLocationTypes
    {
        /// <summary>
        /// Leaves out Unknown, which Serialize never writes. Every value equals its enum member
        /// name, so GetElementValueAsEnum can parse it back.
        /// </summary>
        public static Dictionary<SharePointLocationType, string> TypeAsString =
            new Dictionary<SharePointLocationType, string>()
            {
                {SharePointLocationType.Web, "Web"},
                {SharePointLocationType.List, "List"},
                {SharePointLocationType.Library, "Library"},
                {SharePointLocationType.Folder, "Folder"},
                {SharePointLocationType.File, "File"},
                {SharePointLocationType.ListItem, "ListItem"},
                {SharePointLocationType.ListFolderItem, "ListFolderItem"}
            };

        /// <summary>
        /// Checks "0x0120" before "0x0101", and any other id, e.g. "0x01", gives ListItem. A null
        /// id throws.
        /// </summary>
        public static SharePointLocationType GetLocationTypeByContentTypeId(string contentTypeId)
        {
            if (contentTypeId.StartsWith("0x0120"))
            {
                return SharePointLocationType.Folder;
            }
            if (contentTypeId.StartsWith("0x0101"))
            {
                return SharePointLocationType.File;
            }
            return SharePointLocationType.ListItem;
        }
    }
}
