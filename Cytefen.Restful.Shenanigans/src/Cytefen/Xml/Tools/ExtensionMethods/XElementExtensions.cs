/*
 * Turns XML child elements and attributes into nullable typed values. Every typed reader first
 * gets the text through GetElementValueAsString or GetAttributeValueAsString, which pass null
 * through for a missing parent, child or attribute. It then parses that text with invariant
 * culture, so a parse failure and a missing node both end as null.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.Xml.Tools.ExtensionMethods
{
    /// <summary>
    /// Reads child elements and attributes as typed values. Each method returns <c>null</c> when the
    /// element or attribute is missing, or when its text cannot be read as the type, so callers pick
    /// their own default with <c>??</c>.
    /// </summary>
    [PublicAPI]
    public static class XElementExtensions
    {
        [CanBeNull]
        public static string GetElementValueAsString([CanBeNull] this XElement element, [NotNull] XName elementName)
        {
            // Only the first child with the name is read. Its Value is the joined text of all its
            // descendants, and an empty element gives "" rather than null.
            return element?.Element(elementName)?.Value;
        }

        [CanBeNull]
        public static string GetAttributeValueAsString([CanBeNull] this XElement element, [NotNull] XName attributeName)
        {
            return element?.Attribute(attributeName)?.Value;
        }

        /// <summary>
        /// The child element's text if the element exists, otherwise the attribute's.
        /// </summary>
        [CanBeNull]
        public static string GetElementOrAttributeValueAsString([CanBeNull] this XElement element, [NotNull] XName name)
        {
            // An existing but empty child element returns "", so the attribute is not consulted.
            return element.GetElementValueAsString(name) ?? element.GetAttributeValueAsString(name);
        }

        public static bool? GetElementValueAsBool([CanBeNull] this XElement element, [NotNull] XName elementName) =>
            ToBool(element.GetElementValueAsString(elementName));

        /// <summary>
        /// NumberStyles.Integer allows surrounding whitespace and a leading sign but no group
        /// separators, so "1,000" gives null, as does "3000000000", which is above the int range.
        /// </summary>
        public static int? GetElementValueAsInt([CanBeNull] this XElement element, [NotNull] XName elementName) =>
            int.TryParse(element.GetElementValueAsString(elementName), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : null;

        public static long? GetElementValueAsLong([CanBeNull] this XElement element, [NotNull] XName elementName) =>
            long.TryParse(element.GetElementValueAsString(elementName), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : null;

        public static short? GetElementValueAsShort([CanBeNull] this XElement element, [NotNull] XName elementName) =>
            short.TryParse(element.GetElementValueAsString(elementName), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : null;

        /// <summary>
        /// "256" or "-1" is outside the byte range and gives null.
        /// </summary>
        public static byte? GetElementValueAsByte([CanBeNull] this XElement element, [NotNull] XName elementName) =>
            byte.TryParse(element.GetElementValueAsString(elementName), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : null;

        public static double? GetElementValueAsDouble([CanBeNull] this XElement element, [NotNull] XName elementName) =>
            ToDouble(element.GetElementValueAsString(elementName));

        /// <summary>
        /// Guid.TryParse accepts the usual forms, with or without hyphens and braces; null text
        /// gives null.
        /// </summary>
        public static Guid? GetElementValueAsGuid([CanBeNull] this XElement element, [NotNull] XName elementName) =>
            Guid.TryParse(element.GetElementValueAsString(elementName), out var v) ? v : null;

        /// <summary>
        /// ISO 8601 text as SharePoint sends it; a trailing Z gives a UTC value.
        /// </summary>
        public static DateTime? GetElementValueAsDateTime([CanBeNull] this XElement element, [NotNull] XName elementName) =>
            DateTime.TryParse(element.GetElementValueAsString(elementName), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var v) ? v : null;

        public static bool? GetAttributeValueAsBool([CanBeNull] this XElement element, [NotNull] XName attributeName) =>
            ToBool(element.GetAttributeValueAsString(attributeName));

        public static int? GetAttributeValueAsInt([CanBeNull] this XElement element, [NotNull] XName attributeName) =>
            int.TryParse(element.GetAttributeValueAsString(attributeName), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : null;

        public static double? GetAttributeValueAsDouble([CanBeNull] this XElement element, [NotNull] XName attributeName) =>
            ToDouble(element.GetAttributeValueAsString(attributeName));

        public static Guid? GetAttributeValueAsGuid([CanBeNull] this XElement element, [NotNull] XName attributeName) =>
            Guid.TryParse(element.GetAttributeValueAsString(attributeName), out var v) ? v : null;

        /// <summary>
        /// "true"/"false" in any case (CAML writes TRUE/FALSE), or the XML forms "1"/"0".
        /// </summary>
        private static bool? ToBool([CanBeNull] string value)
        {
            if (value == null) return null;
            // Trimmed first so " 1 " still matches the "1" case; bool.TryParse already ignores
            // case, so "TRUE" parses.
            value = value.Trim();
            if (bool.TryParse(value, out var b)) return b;
            if (value == "1") return true;
            if (value == "0") return false;
            // Any other text, e.g. "yes", gives null rather than false.
            return null;
        }

        /// <summary>
        /// NumberStyles.Float takes a sign, a decimal point and an exponent but no group separator:
        /// "1.5e3" gives 1500, "1,5" gives null.
        /// </summary>
        private static double? ToDouble([CanBeNull] string value) =>
            double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : null;
    }
}
