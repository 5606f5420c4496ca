/*
 * Holds a list content type's id, name and definition markup, and fills them from one OData Atom
 * entry. RestXmlFactory checks the entry's null marker, finds content/properties and reads the
 * three values using the names in XmlNames. The generic parameter lets a derived type with a
 * parameterless constructor be filled the same way.
 */
using System;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Extensions.Parsing;
using Cytefen.Restful.Shenanigans.Information.Metadata;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.ContentType
{
    /// <summary>
    /// A content type of a list (SP.ContentType), read from one Atom entry.
    /// </summary>
    public class ContentTypeInformation
    {
        /// <summary>
        /// Parameterless, as the new() constraint of RestXmlFactory requires; the properties are
        /// set afterwards by an object initializer.
        /// </summary>
        public ContentTypeInformation()
        {
        }

        /// <summary>
        /// The content type id as text, e.g. "0x0101...".
        /// </summary>
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The content type's definition markup, as text.
        /// </summary>
        public string SchemaXml { get; set; }

        public static class RestXmlFactory
        {
            /// <summary>
            /// Reads Id (StringId, else Id/StringValue), Name and SchemaXml from entry/content/properties.
            /// An entry marked null gives null.
            /// </summary>
            [CanBeNull]
            public static T CreateContentTypeInformationByTypeAndSchemaXml<T>([NotNull] XElement contentTypeElement) where T : ContentTypeInformation, new()
            {
                if (contentTypeElement == null) throw new ArgumentNullException(nameof(contentTypeElement));

                var nullAttribute = contentTypeElement.Attribute(MetadataProvider.XmlNames.NullAttributeName);
                // Convert.ToBoolean accepts "true" or "false" in any case and throws
                // FormatException for other text such as "1"; a false marker lets the entry be
                // read normally.
                if (nullAttribute != null && Convert.ToBoolean(nullAttribute.Value))
                {
                    return null;
                }

                // Missing content or properties throws MalformedXmlException carrying the whole
                // entry.
                var properties = contentTypeElement.Element(XmlNames.Content)?.Element(XmlNames.Properties)
                                 ?? throw new MalformedXmlException("ContentTypeInformation.RestXmlFactory: Can't find entry.content.properties", contentTypeElement);

                return new T
                {
                    Id = properties.GetElementAsStringWithNullCheck(XmlNames.StringId)
                         ?? properties.Element(XmlNames.Id)?.GetElementAsStringWithNullCheck(XmlNames.StringValue),
                    Name = properties.GetElementAsStringWithNullCheck(XmlNames.Name),
                    SchemaXml = properties.GetElementAsStringWithNullCheck(XmlNames.SchemaXml)
                };
            }

            internal static class XmlNames
            {
                /// <summary>
                /// The content element is in the Atom namespace, properties in the OData metadata
                /// namespace and the values in the OData data services namespace.
                /// </summary>
                [NotNull] public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";
                [NotNull] public static readonly XNamespace MetadataNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
                [NotNull] public static readonly XNamespace PropertyNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices";

                [NotNull] public static readonly XName Content = RootNameSpace + "content";
                [NotNull] public static readonly XName Properties = MetadataNameSpace + "properties";
                [NotNull] public static readonly XName Id = PropertyNameSpace + "Id";
                [NotNull] public static readonly XName StringId = PropertyNameSpace + "StringId";
                [NotNull] public static readonly XName StringValue = PropertyNameSpace + "StringValue";
                [NotNull] public static readonly XName Name = PropertyNameSpace + "Name";
                [NotNull] public static readonly XName SchemaXml = PropertyNameSpace + "SchemaXml";
            }
        }
    }
}
