/*
 * Reads a property element describing a user identity into a UserIdInfo, taken from its NameId and
 * NameIdIssuer children. It returns null when the element's null attribute is true.
 * UniversalParser registers the singleton Instance under TypeValue.
 */
using System;
using System.Xml.Linq;

using JetBrains.Annotations;

using Cytefen.Restful.Shenanigans.Information.Metadata.Values;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers
{
    public class UserIdInfoParser : IRestXmlMetadataParser<UserIdInfo>, IRestXmlMetadataParser
    {
        private static readonly XName NameIdElement       = MetadataProvider.XmlNames.PropertyNameSpace + nameof(UserIdInfo.NameId);
        private static readonly XName NameIdIssuerElement = MetadataProvider.XmlNames.PropertyNameSpace + nameof(UserIdInfo.NameIdIssuer);

        #region Instance

        [NotNull]
        public static UserIdInfoParser Instance { get; } = new UserIdInfoParser();

        #endregion

        public UserIdInfo Parse(XElement propertyElement)
        {
            if (propertyElement == null) throw new ArgumentNullException(nameof(propertyElement));

            var nullAttribute = propertyElement.Attribute(MetadataProvider.XmlNames.NullAttributeName);
            // Only an attribute that parses as true yields null. A missing attribute or "false"
            // continues, and any other text makes Convert.ToBoolean throw FormatException.
            if (nullAttribute != null && Convert.ToBoolean(nullAttribute.Value))
                return null;

            // Both children are read without a null check, so the element must contain each of
            // them.
            var nameId       = propertyElement.Element(NameIdElement).Value;
            var nameIdIssuer = propertyElement.Element(NameIdIssuerElement).Value;

            return new UserIdInfo(nameId, nameIdIssuer);
        }
        /// <summary>
        /// This explicit implementation forwards to the typed Parse, so callers holding the
        /// object-typed interface get the same UserIdInfo, or null.
        /// </summary>
        object IRestXmlMetadataParser<object>.Parse(XElement propertyElement) => Parse(propertyElement);

        #region IRestXmlMetadataParser Implementation

        private static readonly Type TargetTypeStatic = typeof(UserIdInfo);

        /// <summary>
        ///     SP.UserIdInfo
        /// </summary>
        [NotNull]
        public static string TypeValue { get; } = "SP.UserIdInfo";

        public Type TargetType => TargetTypeStatic;

        #endregion
    }
}
