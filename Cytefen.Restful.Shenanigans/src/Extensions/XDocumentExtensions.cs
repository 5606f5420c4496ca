namespace Cytefen.Restful.Shenanigans.Extensions
{
    using System;
    using System.Xml.Linq;

    /// <inheritdoc />
    [Obsolete("Use the methods in XmlUtilities instead.")]
    internal static class XDocumentExtensions
    {
        /// <summary>
        /// Returns a string value of the named element. If the named element does not exist the default value is returned
        /// </summary>
        /// <param name="parentElm">the element to look in</param>
        /// <param name="elementName">the name of the element</param>
        /// <param name="defaultValue">a default value. The default value for this would typically be an empty string</param>
        /// <returns>a string value of the named element</returns>
        public static string GetElementValueAsString(this XElement parentElm, XName elementName, string defaultValue = "")
        {
            // An element that is missing, empty or whitespace-only yields defaultValue.
            var value = defaultValue;
            var strValue = GetElementValue(parentElm, elementName);
            if (!string.IsNullOrWhiteSpace(strValue))
                value = strValue;

            return value;
        }

        /// <summary>
        /// Returns a bool value of the named element. If the named element does not exist the default value is returned
        /// </summary>
        /// <param name="parentElm">the element to look in</param>
        /// <param name="elementName">the name of the element</param>
        /// <param name="defaultValue">a default value. The default value for this would typically be false</param>
        /// <returns>a bool value of the named element</returns>
        public static bool GetElementValueAsBool(this XElement parentElm, XName elementName, bool defaultValue = false)
        {
            var value = defaultValue;
            var boolVal = GetElementValue(parentElm, elementName);
            // A missing or unparsable element returns defaultValue.
            if (bool.TryParse(boolVal, out var parsedBool))
                value = parsedBool;

            return value;
        }

        /// <summary>
        /// Returns a int value of the named element. If the named element does not exist the default value is returned
        /// </summary>
        /// <param name="parentElm">the element to look in</param>
        /// <param name="elementName">the name of the element</param>
        /// <param name="defaultValue">a default value. The default value for this would typically be -1 so that when used as an ID it indicates that it is new</param>
        /// <returns>a int value of the named element</returns>
        public static int GetElementValueAsInt(this XElement parentElm, XName elementName, int defaultValue = -1)
        {
            var value = defaultValue;
            // A missing or non-numeric element returns defaultValue.
            if (int.TryParse(GetElementValue(parentElm, elementName), out var parsedInt))
                value = parsedInt;

            return value;
        }

        /// <summary>
        /// Returns a Guid value of the named element. If the named element does not exist the default value is returned
        /// </summary>
        /// <param name="parentElm">the element to look in</param>
        /// <param name="elementName">the name of the element</param>
        /// <returns>a Guid value of the named element</returns>
        public static Guid GetElementValueAsGuid(this XElement parentElm, XName elementName)
        {
            var value = Guid.Empty;
            // A missing or malformed element gives Guid.Empty.
            _ = Guid.TryParse(GetElementValue(parentElm, elementName), out value);

            return value;
        }

        public static DateTime GetElementValueAsDateTime(this XElement parentElm, XName elementName)
        {
            var value = DateTime.MinValue;
            // Parsing uses the current culture, and a missing element gives DateTime.MinValue.
            _ = DateTime.TryParse(GetElementValue(parentElm, elementName), out value);

            return value;
        }

        private static string GetElementValue(XElement parentElm, XName elementName)
        {
            // A null parent or a missing child gives null instead of throwing.
            return parentElm?.Element(elementName)?.Value;
        }
    }
}
