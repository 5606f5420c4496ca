using System;
using System.Linq;
using System.Xml.Linq;

namespace Cytefen.Connect.ViewModel.CompanyLinks
{
    /// <summary>
    /// Reads the values that company links and my links keep inside their Location and Settings
    /// elements. Location is a serialized SharePoint location (LocationUrl, WebUrl, FolderUrl...);
    /// Settings holds the getters of a link list (LocationInformationBuilder/Location/LocationUrl/
    /// Getters) and, beside them, an optional query element.
    /// </summary>
    internal static class LinkXml
    {
        internal static readonly XName LocationUrl = "LocationUrl";
        internal static readonly XName LocationInformationBuilder = "LocationInformationBuilder";
        internal static readonly XName Getter = "Getter";
        internal static readonly XName Type = "Type";

        /// <summary>
        /// The absolute URL of the location, or null without a location.
        /// </summary>
        internal static string GetUrl(XElement location) => location?.Element(LocationUrl)?.Value;

        /// <summary>
        /// A location holding only the given URL.
        /// </summary>
        internal static XElement CreateLocation(string url) => new XElement("Location", new XElement(LocationUrl, url));

        /// <summary>
        /// The attribute values of the getters of one type, in document order, joined with "|";
        /// e.g. the Field of every FieldValue getter. Empty without such getters.
        /// </summary>
        internal static string JoinGetterAttributes(XElement settings, string getterType, string attributeName)
        {
            if (settings == null)
            {
                return string.Empty;
            }

            var values = settings.Descendants(Getter)
                .Where(getter => string.Equals((string)getter.Attribute(Type), getterType, StringComparison.OrdinalIgnoreCase))
                .Select(getter => (string)getter.Attribute(attributeName) ?? string.Empty);

            return string.Join("|", values);
        }

        /// <summary>
        /// The query element kept in Settings beside the getters, as XML text; null without one.
        /// </summary>
        internal static string GetQueryXml(XElement settings)
        {
            return settings?.Elements().FirstOrDefault(element => element.Name != LocationInformationBuilder)?.ToString();
        }

        internal static string Attribute(XElement element, XName name) => (string)element.Attribute(name) ?? string.Empty;

        /// <summary>
        /// Adds the attribute only when it has a value, so empty values are not written.
        /// </summary>
        internal static void SetAttribute(XElement element, XName name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                element.SetAttributeValue(name, value);
            }
        }

        /// <summary>
        /// Parses the XML of a link list. The settings API keeps it escaped inside a string, so
        /// escaped quotes and the outer quotes are undone first.
        /// </summary>
        internal static XElement ParseList(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }

            var text = xml.Trim();
            if (text.StartsWith("\"") && text.EndsWith("\""))
            {
                text = text.Trim('"').Replace("\\\"", "\"");
            }

            return XElement.Parse(text);
        }
    }
}
