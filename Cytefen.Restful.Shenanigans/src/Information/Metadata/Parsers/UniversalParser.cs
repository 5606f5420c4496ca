/*
 * Dispatches a property XML element to the parser that matches its type attribute and returns that
 * parser's result as an object. Parse reads the type name and sends any collection type to
 * CollectionParser. Any other name is looked up in a static table keyed by each value parser's
 * TypeValue. The shared Instance holds no state of its own, so one object serves every caller.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using JetBrains.Annotations;

using Cytefen.Restful.Shenanigans.Exceptions;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers
{
    public class UniversalParser : IRestXmlMetadataParser
    {
        #region Instance

        [NotNull]
        public static UniversalParser Instance { get; } = new UniversalParser();

        #endregion

        /// <summary>
        /// Maps each parser's TypeValue string to that parser's singleton. The entries use the
        /// indexer initializer, so two parsers reporting the same TypeValue would not throw; the
        /// later entry would silently replace the earlier one. Lookups use the default
        /// case-sensitive string comparer.
        /// </summary>
        [NotNull]
        internal static readonly IReadOnlyDictionary<string, IRestXmlMetadataParser> MetadataParserMethodIndex =
                                    new Dictionary<string, IRestXmlMetadataParser>
                                    {
                                        [StringParser.TypeValue]           = StringParser.Instance,
                                        [BooleanParser.TypeValue]          = BooleanParser.Instance,
                                        [ByteParser.TypeValue]             = ByteParser.Instance,
                                        [DateTimeParser.TypeValue]         = DateTimeParser.Instance,
                                        [GuidParser.TypeValue]             = GuidParser.Instance,
                                        [Int16Parser.TypeValue]            = Int16Parser.Instance,
                                        [Int32Parser.TypeValue]            = Int32Parser.Instance,
                                        [Int64Parser.TypeValue]            = Int64Parser.Instance,
                                        [TaxonomyParser.TypeValue]         = TaxonomyParser.Instance,
                                        [UserIdInfoParser.TypeValue]       = UserIdInfoParser.Instance,
                                        [DoubleParser.TypeValue]           = DoubleParser.Instance,
                                        [UrlValueParser.TypeValue]         = UrlValueParser.Instance,
                                        [ResourcePathParser.TypeValue]     = ResourcePathParser.Instance,
                                        [ContentTypeIdParser.TypeValue]    = ContentTypeIdParser.Instance,
                                        [LookupValueParser.TypeValue]      = LookupValueParser.Instance,
                                        [UserValueParser.TypeValue]        = UserValueParser.Instance,
                                    };

        public object Parse(XElement propertyElement)
        {
            // An element without the type attribute is treated as a plain string property.
            string typeValue = propertyElement.Attribute(MetadataProvider.XmlNames.TypeAttributeName)?.Value ?? StringParser.TypeValue;
            // This check runs before the table lookup because collection type names wrap an
            // element type, as in Collection(X). Such a name never matches a table key exactly.
            if (typeValue.StartsWith("Collection("))
                return CollectionParser.Instance.Parse(propertyElement);
            if (MetadataParserMethodIndex.TryGetValue(typeValue, out IRestXmlMetadataParser parser))
                return parser.Parse(propertyElement);

            // Reached for any type name that is neither a collection nor a key in the table.
            throw new MetadataParsingException(propertyElement, $"UniversalParser does not know how to parse metadata of type: {typeValue}.");
        }


        #region IRestXmlMetadataParser Implementation

        private static readonly Type TargetTypeStatic = typeof(object);

        public Type TargetType => TargetTypeStatic;

        #endregion
    }
}
