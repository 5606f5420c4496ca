using System;
using System.Xml.Linq;
using JetBrains.Annotations;
using Cytefen.Restful.Shenanigans.Exceptions;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers
{
	/// <summary>
	/// Parser for Sharepoint ResourcePaths
	/// </summary>
	/// <inheritdoc cref="IRestXmlMetadataParser"/>
	[PublicAPI]
	public class ResourcePathParser : IRestXmlMetadataParser<string>, IRestXmlMetadataParser
	{
		/// <inheritdoc/>
		/// <returns>A string representation of the ResourcePath.</returns>
		public string Parse(XElement propertyElement)
		{
			if (propertyElement == null)
				throw new ArgumentNullException(nameof(propertyElement));

			// Check if nullable and nulled
			var nullAttribute = propertyElement.Attribute(MetadataProvider.XmlNames.NullAttributeName);
			// A nulled path returns null without requiring a DecodedUrl element.
			if (nullAttribute != null && Convert.ToBoolean(nullAttribute.Value))
				return null;

			// Else, retrieve value and store
			var urlElement = propertyElement.Element(MetadataProvider.XmlNames.PropertyNameSpace + "DecodedUrl");
			// A property that is not nulled must contain a DecodedUrl child, otherwise this
			// throws.
			if(urlElement == null)
				throw new MalformedXmlException("ResourcePathParser got a Propert-element that is not marked as Null, but does not contain a DecodedUrl-element", propertyElement);

			var space = urlElement.Attribute(MetadataProvider.XmlNames.SpaceAttributeName)?.Value ?? MetadataProvider.XmlNames.XmlSpaceValueDefault;
			// Only the exact, case-sensitive text "preserve" keeps surrounding whitespace. Any
			// other value trims.
			if (string.Equals(space, MetadataProvider.XmlNames.XmlSpaceValuePreserve))
				return urlElement.Value;

			return urlElement.Value.Trim();
		}

		object IRestXmlMetadataParser<object>.Parse(XElement propertyElement)
			=> Parse(propertyElement);

		/// <summary>
		/// The value of the Type-atttribute used for information about Sharepoint resource paths.
		/// </summary>
		[NotNull]
		public static string TypeValue { get; } = "SP.ResourcePath";

		/// <summary>
		/// A single reusable instance of <see cref="ResourcePathParser"/>
		/// </summary>
		[NotNull]
		public static ResourcePathParser Instance { get; } = new ResourcePathParser();

		private static readonly Type TargetTypeStatic = typeof(string);
		public Type TargetType => TargetTypeStatic;
	}
}
