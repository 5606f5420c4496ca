/*
 * Reads values out of XML response bodies and converts raw values to enums and dates. Element
 * readers look for a child element by name: a missing child gives null, and a metadata null
 * attribute marks an element as explicitly null. Collection readers take the child items named
 * "element" beneath that child. Enum conversion is the one shared state: valid values per enum
 * type are computed once and kept in a thread-safe static cache used by every caller. The HTTP
 * helpers read the response body as an XElement and cast it with the standard LINQ to XML
 * conversions.
 */
namespace Cytefen.Restful.Shenanigans.Extensions.Parsing
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using HttpClients;
    using JetBrains.Annotations;
    using Xml.Tools.ExtensionMethods;
    using static Information.List.ListInformation;

    public static class ParsingExtensions
    {
        /// <summary>
        /// The attribute in the metadata namespace whose true value marks an element as explicitly
        /// null, distinct from an empty one.
        /// </summary>
        private static readonly XName NullAttributeName = RestXmlFactory.XmlNames.MetadataNameSpace + "null";
        private static readonly XName CollectionElementName = RestXmlFactory.XmlNames.PropertyNameSpace + "element";

        /// <summary>
        /// One set of valid underlying values per enum type, filled on first use and afterwards
        /// only read. Under contention, GetOrAdd may build a set more than once, but only one set
        /// is stored.
        /// </summary>
        [NotNull]
        private static readonly ConcurrentDictionary<Type, HashSet<int>> ValidEnumValuesCache =
            new ConcurrentDictionary<Type, HashSet<int>>();

        /// <exception cref="ArgumentNullException"><paramref name="element"/> or <paramref name="elementName"/> is <c>NULL</c>.</exception>
        public static string GetElementAsStringWithNullCheck(this XElement element, XName elementName)
        {
            if (element is null) throw new ArgumentNullException(nameof(element));
            if (elementName is null) throw new ArgumentNullException();
            var e = element.Element(elementName);
            if (e is null) return null;
            var a = e.Attribute(NullAttributeName);

            // Convert.ToBoolean(string) accepts only "true" or "false" in any casing; other text,
            // such as "1", throws FormatException.
            if (a != null && Convert.ToBoolean(a.Value))
                return null;

            // Binds to Cytefen.Xml.Tools (the using of this namespace block), not the obsolete helper,
            // so the element text comes back as it is, whitespace included.
            return element.GetElementValueAsString(elementName);
        }

        /// <exception cref="ArgumentNullException">thrown when <paramref name="element"/> or <paramref name="elementName"/> are <c>NULL</c></exception>
        public static IReadOnlyList<string> GetElementAsStringCollection(this XElement element, XName elementName)
        {
            return GetElementAsStringCollection(element, elementName, CollectionElementName);
        }

        /// <exception cref="ArgumentNullException"><paramref name="element"/> or <paramref name="elementName"/> is <c>NULL</c>.</exception>
        public static IReadOnlyList<string> GetElementAsStringCollection(this XElement element, XName elementName,
            XName collectionElementName)
        {
            if (element is null) throw new ArgumentNullException(nameof(element));
            if (elementName is null) throw new ArgumentNullException(nameof(elementName));
            var e = element.Element(elementName);
            // A missing wrapper element gives null, while a wrapper with no item children gives an
            // empty list, so callers can tell the two cases apart.
            if (e is null) return null;
            return e.Elements(collectionElementName).Select(v => v.Value).ToList();
        }

        /// <exception cref="ArgumentNullException"><paramref name="element"/> or <paramref name="elementName"/> is <c>NULL</c>.</exception>
        public static IReadOnlyList<int> GetElementAsIntCollection(this XElement element, XName elementName)
        {
            if (element is null) throw new ArgumentNullException(nameof(element));
            if (elementName is null) throw new ArgumentNullException(nameof(elementName));
            var e = element.Element(elementName);
            if (e is null) return null;
            // Convert.ToInt32 throws FormatException for non-numeric or empty item text and
            // OverflowException for values beyond Int32.
            return e.Elements(CollectionElementName).Select(v => Convert.ToInt32(v.Value)).ToList();
        }

        public static TEnum GetAttributeValueAsEnum<TEnum>(this XElement element, XName attributeName, TEnum defaultValue)
        {
            var rawAttributeValue = element.GetAttributeValueAsString(attributeName);
            if (string.IsNullOrWhiteSpace(rawAttributeValue))
                return defaultValue;

            // Given a string, Enum.IsDefined matches only member names, case-sensitively. Numeric
            // text such as "1", a differently cased name, and a flags combination such as "A, B"
            // all return defaultValue, so Enum.Parse below only ever sees an exact name.
            var isValidEnumValue = Enum.IsDefined(typeof(TEnum), rawAttributeValue);
            if (!isValidEnumValue) return defaultValue;
            var enumVal = Enum.Parse(typeof(TEnum), rawAttributeValue);
            return (TEnum)enumVal;
        }

        public static T SafeToEnumValue<T>(this int value) where T : Enum
        {
            var enumType = typeof(T);

            var validValues = ValidEnumValuesCache
                .GetOrAdd(enumType, GetValidEnumValues) ?? throw new InvalidOperationException();

            // An undefined value returns default(T), the zero value, even when zero is not a named
            // member: with members A=1 and B=2, an input of 3 gives (T)0. Unboxing the int into T,
            // like the Cast<int> in GetValidEnumValues, requires T's underlying type to be int.
            return validValues.Contains(value) ? (T) (object) value : default;
        }

        [NotNull]
        private static HashSet<int> GetValidEnumValues([NotNull] Type enumType)
        {
            return new HashSet<int>(Enum.GetValues(enumType).Cast<int>());
        }

        /// <summary>
        /// Reads the content of <paramref name="message"/> as an <see cref="int"/>
        /// </summary>
        /// <param name="message">the message to parse</param>
        /// <returns>an int value of the <paramref name="message"/>s content</returns>
        public static async Task<int> ReadContentAsInt(this HttpResponseMessage message)
        {
            // The explicit int conversion of XElement parses the element's text with XML number
            // rules and throws FormatException if the text is not an integer.
            var value = (int)await message.Content.ReadAsXElementAsync().ConfigureAwait(false);

            return value;
        }

        /// <summary>
        /// Reads the content of <paramref name="message"/> as an <see cref="bool"/>
        /// </summary>
        /// <param name="message">the message to parse</param>
        /// <returns>an bool value of the <paramref name="message"/>s content</returns>
        public static async Task<bool> ReadContentAsBoolean(this HttpResponseMessage message)
        {
            // The explicit bool conversion of XElement accepts "true", "false", "1" and "0",
            // matched case-insensitively, and throws FormatException for any other text.
            var value = (bool)await message.Content.ReadAsXElementAsync().ConfigureAwait(false);

            return value;
        }

        public static class JsonValueParsers
        {
            public static DateTime ToDateTime(string jsonDtString)
            {
                var value = DateTime.MinValue;
                if (string.IsNullOrWhiteSpace(jsonDtString)) return value;

                // The text after the last ";#" separator is parsed, so a value prefixed by an
                // identifier and ";#" still yields a date. When parsing fails, TryParse resets
                // value to DateTime.MinValue, which is the same result as blank input.
                DateTime.TryParse(jsonDtString.Split(new[] {";#"}, StringSplitOptions.RemoveEmptyEntries).Last(), out value);
                return value;
            }
        }
    }
}
