/*
 * Converts SharePoint locations to and from a Location XML element. Serialize writes the full
 * LocationUrl but stores the other URLs without their authority. DeSerialize restores each of
 * those by combining it with LocationUrl, so the absolute LocationUrl anchors all the others.
 * Typed locations round-trip through the LocationType element, and elements without a known type
 * come back as URL-only locations.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Cytefen.LocationData.Abstraction.Location;
using Cytefen.LocationData.Abstraction.Location.Serialization;
using Cytefen.LocationData.SharePoint.Tools;
using Cytefen.Xml.Tools.ExtensionMethods;

namespace Cytefen.LocationData.SharePoint.LocationInfo
{
    public class SharePointLocationInformationSerializer : ISerializer
    {
        /// <summary>
        /// Type is written as an attribute, Location is the root element, and the other names are
        /// child elements.
        /// </summary>
        internal static readonly XName Type = "Type";
        internal static readonly XName LocationUrl = "LocationUrl";
        internal static readonly XName WebUrl = "WebUrl";
        internal static readonly XName SiteUrl = "SiteUrl";
        internal static readonly XName ListUrl = "ListUrl";
        internal static readonly XName FolderUrl = "FolderUrl";
        internal static readonly XName Id = "Id";
        internal static readonly XName LocationType = "LocationType";
        internal static readonly XName Location = "Location";

        /// <summary>
        /// Accepts only SharePointLocationInformation; any other implementation raises
        /// ArgumentException.
        /// </summary>
        public XElement Serialize(ILocationInformation information)
        {
            var info = information as SharePointLocationInformation;
            if (info != null)
            {
                var locationElement = new XElement(Location,
                    new XAttribute(Type, info.Type),
                    new XElement(LocationUrl, info.LocationUrl));
                
                // Each optional URL is omitted when it is blank, whether before or after the
                // authority is removed.
                if (!String.IsNullOrWhiteSpace(info.WebUrl))
                {
                    var webUrl = UrlHelperMethods.TrimAuthority(info.WebUrl);
                    if (!string.IsNullOrWhiteSpace(webUrl))
                    {
                        locationElement.Add(new XElement(WebUrl, webUrl));
                    }
                }
                if (!String.IsNullOrWhiteSpace(info.SiteUrl))
                {
                    var siteUrl = UrlHelperMethods.TrimAuthority(info.SiteUrl);
                    if (!string.IsNullOrWhiteSpace(siteUrl))
                    {
                        locationElement.Add(new XElement(SiteUrl, siteUrl));
                    }
                }
                // The name is looked up in TypeAsString, so a type missing from that table throws
                // KeyNotFoundException.
                if (info.LocationType != SharePointLocationType.Unknown)
                {
                    locationElement.Add(new XElement(LocationType, SharePointLocationTypes.TypeAsString[info.LocationType]));
                }
                if (!String.IsNullOrWhiteSpace(info.ListUrl))
                {
                    var listUrl = UrlHelperMethods.TrimAuthority(info.ListUrl);
                    if (!string.IsNullOrWhiteSpace(listUrl))
                    {
                        locationElement.Add(new XElement(ListUrl, listUrl));
                    }
                }
                if (!String.IsNullOrWhiteSpace(info.FolderUrl))
                {
                    var folderUrl = UrlHelperMethods.TrimAuthority(info.FolderUrl);
                    if (!string.IsNullOrWhiteSpace(folderUrl))
                    {
                        locationElement.Add(new XElement(FolderUrl, folderUrl));
                    }
                }
                // Ids of 0 or below are not written, and DeSerialize reads a missing Id back as
                // -1.
                if (info.Id > 0)
                {
                    locationElement.Add(new XElement(Id, info.Id));
                }

                return locationElement;
            }
            throw new ArgumentException($"Type {information.GetType()} not supported");
        }

        /// <summary>
        /// Any failure, including a missing LocationUrl, is rethrown as SerializationException
        /// holding the element's XML and the original exception.
        /// </summary>
        public ILocationInformation DeSerialize(XElement locationElement)
        {
            try
            {
                // A missing, blank or unrecognised LocationType gives Unknown, which selects the
                // URL-only constructor below.
                var locationType = GetElementValueAsEnum(locationElement.Element(LocationType), SharePointLocationType.Unknown);
                // Holds the LocationUrl element value, which is the absolute anchor for the
                // relative URLs read below.
                var listUrl = locationElement.GetElementValueAsString(LocationUrl);

                if (string.IsNullOrWhiteSpace(listUrl))
                {
                    throw new ArgumentException("Location url missing or empty, unable to deserialize location");
                }

                if (locationType != SharePointLocationType.Unknown)
                {
                    var webUrl = locationElement.GetElementValueAsString(WebUrl) ?? "";
                    var siteUrl = locationElement.GetElementValueAsString(SiteUrl) ?? "";
                    var parentListUrl = locationElement.GetElementValueAsString(ListUrl) ?? "";
                    var folderUrl = locationElement.GetElementValueAsString(FolderUrl) ?? "";
                    // Missing web, site and folder URLs are still combined, starting from an empty
                    // string.
                    webUrl = UrlHelperMethods.CombineUrl(listUrl, webUrl);
                    siteUrl = UrlHelperMethods.CombineUrl(listUrl, siteUrl);
                    folderUrl = UrlHelperMethods.CombineUrl(listUrl, folderUrl);
                    // ListUrl stays empty when absent, because parent lookup relies on an empty
                    // ListUrl to mean "not inside a list".
                    if (!String.IsNullOrWhiteSpace(parentListUrl))
                    {
                        parentListUrl = UrlHelperMethods.CombineUrl(listUrl, parentListUrl);
                    }
                    var id = locationElement.GetElementValueAsInt(Id) ?? -1;
                    return new SharePointLocationInformation(locationType, listUrl, siteUrl, webUrl,
                        parentListUrl, folderUrl, id);
                }
                return new SharePointLocationInformation(listUrl);
            }
            catch (Exception ex)
            {
                throw new SerializationException($"Invalid SharePoint location value {locationElement}", ex);
            }
        }

        /// <summary>
        /// Falls back to defaultValue for a null element, blank text, or a name that is not a
        /// member of TEnum. Enum.IsDefined compares names exactly, so "web" or a numeric string
        /// such as "1" also gives the default. TypeAsString values match the member names, which is
        /// what lets written types read back.
        /// </summary>
        internal static TEnum GetElementValueAsEnum<TEnum>(XElement element, TEnum defaultValue)
        {
            if (element == null)
            {
                return defaultValue;
            }

            var elementValue = element.Value;
            if (string.IsNullOrWhiteSpace(elementValue))
            {
                return defaultValue;
            }
            if (!Enum.IsDefined(typeof(TEnum), elementValue))
            {
                return defaultValue;

            }
            return (TEnum)Enum.Parse(typeof(TEnum), elementValue);
        }
    }
}
