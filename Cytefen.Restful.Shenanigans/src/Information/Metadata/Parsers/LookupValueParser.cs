using System;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Information.Metadata.Values;
using JetBrains.Annotations;
using Cytefen.Restful.Shenanigans.Extensions;
using Cytefen.Restful.Shenanigans.Exceptions;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers
{
	/// <summary>
	/// Parser for Sharepoint Lookup fields
	/// </summary>
	/// <inheritdoc cref="IRestXmlMetadataParser"/>
	internal class LookupValueParser : IRestXmlMetadataParser<LookupValueInfo>, IRestXmlMetadataParser
	{
		// Reference to the "&lt;metadata:LookupId /&gt;"-element's full name, with namespace part
		private static readonly XName LookupIdElement = MetadataProvider.XmlNames.PropertyNameSpace + "LookupId";
		// Reference to the "&lt;metadata:LookupValue /&gt;"-element's full name, with namespace part
		private static readonly XName LookupValueElement = MetadataProvider.XmlNames.PropertyNameSpace + "LookupValue";

		/// <inheritdoc/>
		public LookupValueInfo Parse(XElement propertyElement)
		{
			if (propertyElement == null)
				throw new ArgumentNullException(nameof(propertyElement));

			var nullAttribute = propertyElement.Attribute(MetadataProvider.XmlNames.NullAttributeName);
			// A nulled lookup returns null instead of a LookupValueInfo.
			if (nullAttribute != null && Convert.ToBoolean(nullAttribute.Value))
				return null;

			// -1 is the fallback value when the id cannot be read, so any negative id counts as
			// invalid. Zero is accepted.
			var lookupId = propertyElement.GetElementValueAsInt(LookupIdElement, -1);
			if (lookupId < 0)
				throw new MalformedXmlException("LookupValueParser.Parse: LookupId is not a valid id", propertyElement);

			// A missing LookupValue element gives a null value and is not an error.
			var lookupValueElement = propertyElement.Element(LookupValueElement);
			var lookupValue = lookupValueElement?.Value;

			return new LookupValueInfo(lookupId, lookupValue);
		}

		object IRestXmlMetadataParser<object>.Parse(XElement propertyElement)
			=> Parse(propertyElement);

		/// <summary>
		/// The value of the Type-atttribute used for information about Sharepoint lookup fields.
		/// </summary>
		[NotNull]
		public static string TypeValue { get; } = "SP.FieldLookupValue";

		/// <summary>
		/// A single reusable instance of <see cref="LookupValueParser"/>
		/// </summary>
		[NotNull]
		public static LookupValueParser Instance { get; } = new LookupValueParser();

		private static readonly Type TargetTypeStatic = typeof(LookupValueInfo);
		public Type TargetType => TargetTypeStatic;
	}
}
