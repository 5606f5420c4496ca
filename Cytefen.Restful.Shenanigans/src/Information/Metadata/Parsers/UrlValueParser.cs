/*
 * Turns a property element holding a URL field value into a UrlValue built from its Url and
 * Description child elements. It returns null when the element's null attribute reads as true.
 */
using System;
using System.Xml.Linq;

using JetBrains.Annotations;

using Cytefen.Restful.Shenanigans.Information.Metadata.Values;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers
{
    public class UrlValueParser : IRestXmlMetadataParser<UrlValue>, IRestXmlMetadataParser
    {
        /// <summary>
        /// The child names are built in the property namespace from UrlValue member names, so
        /// renaming those members changes which XML elements are looked up.
        /// </summary>
        private static readonly XName DescriptionElement = MetadataProvider.XmlNames.PropertyNameSpace + nameof(UrlValue.Description);
        private static readonly XName UrlElement         = MetadataProvider.XmlNames.PropertyNameSpace + nameof(UrlValue.Url);

        #region Instance

        [NotNull]
        public static UrlValueParser Instance { get; } = new UrlValueParser();

        #endregion

        public UrlValue Parse(XElement propertyElement)
        {
            if (propertyElement == null) throw new ArgumentNullException(nameof(propertyElement));

            var nullAttribute = propertyElement.Attribute(MetadataProvider.XmlNames.NullAttributeName);
            // Convert.ToBoolean accepts "true" or "false" in any case and throws FormatException
            // on other text. An attribute of "false" falls through to normal parsing.
            if (nullAttribute != null && Convert.ToBoolean(nullAttribute.Value))
                return null;

            // Both children must be present, and their text is passed on as is, empty strings
            // included.
            var url         = propertyElement.Element(UrlElement).Value;
            var description = propertyElement.Element(DescriptionElement).Value;

            return new UrlValue(url, description);
        }
        object IRestXmlMetadataParser<object>.Parse(XElement propertyElement) => Parse(propertyElement);

        #region IRestXmlMetadataParser Implementation

        private static readonly Type TargetTypeStatic = typeof(UrlValue);

        /// <summary>
        ///     SP.FieldUrlValue
        /// </summary>
        [NotNull]
        public static string TypeValue { get; } = "SP.FieldUrlValue";

        public Type TargetType => TargetTypeStatic;

        #endregion
    }
}
