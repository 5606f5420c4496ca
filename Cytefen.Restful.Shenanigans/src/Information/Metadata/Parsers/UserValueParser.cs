/*
 * Converts a property element describing a user field value into a UserValue that holds a lookup
 * id, a display value and an email. It returns null when the element is flagged as null. Unlike
 * the URL and user id parsers, it validates its key field: when no positive id is found, it throws
 * MalformedXmlException instead of building a value.
 */
using System;
using System.Xml.Linq;

using JetBrains.Annotations;

using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Extensions;
using Cytefen.Restful.Shenanigans.Information.Metadata.Values;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers
{
    public class UserValueParser : IRestXmlMetadataParser<UserValue>, IRestXmlMetadataParser
    {
        private static readonly XName LookupIdElement    = MetadataProvider.XmlNames.PropertyNameSpace + nameof(UserValue.LookupId);
        private static readonly XName LookupValueElement = MetadataProvider.XmlNames.PropertyNameSpace + nameof(UserValue.LookupValue);
        private static readonly XName EmailElement       = MetadataProvider.XmlNames.PropertyNameSpace + nameof(UserValue.Email);

        #region Instance

        [NotNull]
        public static UserValueParser Instance { get; } = new UserValueParser();

        #endregion


        public UserValue Parse(XElement propertyElement)
        {
            if (propertyElement == null) throw new ArgumentNullException(nameof(propertyElement));

            var nullAttribute = propertyElement.Attribute(MetadataProvider.XmlNames.NullAttributeName);
            if (nullAttribute != null && Convert.ToBoolean(nullAttribute.Value))
                return null;

            // -1 is passed as the fallback, and the next check rejects it. Any id of 0 or below
            // therefore ends in MalformedXmlException; for example, a LookupId of 0 throws while 7
            // proceeds.
            int lookupId = propertyElement.GetElementValueAsInt(LookupIdElement, -1);
            if (lookupId <= 0)
                throw new MalformedXmlException($"{nameof(UserValueParser)}.{nameof(Parse)}: LookupId is not a valid id",
                                                propertyElement);

            // Unlike LookupId, these two children are optional. A missing element leaves its value
            // null rather than throwing.
            var lookupValue = propertyElement.Element(LookupValueElement)?.Value;
            var email = propertyElement.Element(EmailElement)?.Value;

            return new UserValue(lookupId, lookupValue, email);
        }
        object IRestXmlMetadataParser<object>.Parse(XElement propertyElement) => Parse(propertyElement);

        #region IRestXmlMetadataParser Implementation

        private static readonly Type TargetTypeStatic = typeof(UserValue);

        /// <summary>
        ///     SP.FieldUserValue
        /// </summary>
        [NotNull]
        public static string TypeValue { get; } = "SP.FieldUserValue";


        public Type TargetType => TargetTypeStatic;

        #endregion
    }
}
