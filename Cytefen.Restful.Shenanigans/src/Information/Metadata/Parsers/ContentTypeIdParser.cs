using System;
using System.Xml.Linq;
using JetBrains.Annotations;
using Cytefen.Restful.Shenanigans.Extensions;
using Cytefen.Restful.Shenanigans.Exceptions;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers
{
	/// <summary>
	/// Parser for Sharepoint ContentTypeIds
	/// </summary>
	/// <inheritdoc cref="IRestXmlMetadataParser"/>
	[PublicAPI]
	public class ContentTypeIdParser : IRestXmlMetadataParser<string>, IRestXmlMetadataParser
	{
		/// <inheritdoc/>
		/// <returns>A string representation of the ContentType ID.</returns>
		public string Parse(XElement propertyElement)
		{
			if (propertyElement == null)
				throw new ArgumentNullException(nameof(propertyElement));

			// Check if nullable and nulled
			var nullAttribute = propertyElement.Attribute(MetadataProvider.XmlNames.NullAttributeName);
			// A null attribute that reads as true returns null before any StringValue element is
			// required.
			if (nullAttribute != null && Convert.ToBoolean(nullAttribute.Value))
				return null;

			// Else, retreive value and store
			var contentTypeElement = propertyElement.Element(MetadataProvider.XmlNames.PropertyNameSpace + "StringValue");
			// A property that is not nulled must hold a StringValue child, otherwise this throws.
			if(contentTypeElement == null)
				throw new MalformedXmlException("ContentTypeIdParser got a Propert-element that is not marked as Null, but does not contain a StringValue-element", propertyElement);
			
			var space = contentTypeElement.Attribute(MetadataProvider.XmlNames.SpaceAttributeName)?.Value ?? MetadataProvider.XmlNames.XmlSpaceValueDefault;
			// The comparison is ordinal and case-sensitive. Only the exact text "preserve" skips
			// trimming.
			if (string.Equals(space, MetadataProvider.XmlNames.XmlSpaceValuePreserve))
				return contentTypeElement.Value;

			return contentTypeElement.Value.Trim();
		}

		object IRestXmlMetadataParser<object>.Parse(XElement propertyElement)
			=> Parse(propertyElement);

		/// <summary>
		/// The value of the Type-atttribute used for information about Sharepoint ContentTypeIds.
		/// </summary>
		[NotNull]
		public static string TypeValue { get; } = "SP.ContentTypeId";

		/// <summary>
		/// A single reusable instance of <see cref="ContentTypeIdParser"/>
		/// </summary>
		[NotNull]
		public static ContentTypeIdParser Instance { get; } = new ContentTypeIdParser();

		private static readonly Type TargetTypeStatic = typeof(string);
		public Type TargetType => TargetTypeStatic;
	}
}
