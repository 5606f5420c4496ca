/*
 * Fills a content type's field list by parsing its schema XML. The nested factory is the only code
 * that assigns the private _fields, which it can do because it is a nested type. It reads the
 * direct Field children of the schema's Fields element and turns each one into a FieldInformation.
 */
using Cytefen.Restful.Shenanigans.Information.ContentType;
using Cytefen.Restful.Shenanigans.Information.Field;

using JetBrains.Annotations;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Extended.List
{
    public class ContentTypeInformationExtended : ContentTypeInformation
    {
        /// <summary>
        /// Stays null until ExtractFieldsByContentTypeXmlSchema assigns it, so Fields can return
        /// null even though it is marked NotNull.
        /// </summary>
        private List<FieldInformation> _fields;

        [PublicAPI, NotNull]
        public IReadOnlyList<FieldInformation> Fields => _fields;

        public ContentTypeInformationExtended() : base()
        {
        }

        public static class RestXmlFactoryExtended
        {
            #region XML Element/Attribute Names

            // ReSharper disable once InconsistentNaming
            internal static class XmlNames
            {
                [NotNull] public static readonly XName Fields = "Fields";
                [NotNull] public static readonly XName Field = "Field";
                [NotNull] public static readonly XName Name = "Name";
                [NotNull] public static readonly XName ID = "ID";
            }
            #endregion

            [CanBeNull]
            public static void ExtractFieldsByContentTypeXmlSchema(
                [NotNull] ContentTypeInformationExtended contentType,
                [NotNull] List<FieldInformation> fields)
            {
                if (contentType == null) { throw new ArgumentNullException(nameof(contentType)); }
                if (fields == null) { throw new ArgumentNullException(nameof(fields)); }

                // XElement.Parse throws if SchemaXml is null or is not well-formed XML, and
                // nothing here catches that.
                var schemaXElement = XElement.Parse(contentType.SchemaXml);
                var fieldsCollection = schemaXElement?.Element(XmlNames.Fields)?.Elements(XmlNames.Field);
                // This is null only when the schema root has no Fields child, and then any earlier
                // _fields value is kept. An empty Fields element gives an empty list instead.
                if (fieldsCollection == null) { return; }

                contentType._fields = fieldsCollection
                    .Select(fld => FieldInformation.RestXmlFactory.CreateFieldInformationByFieldSchemaElement(fld))
                    .ToList()
                    ;
            }
        }
    }
}
