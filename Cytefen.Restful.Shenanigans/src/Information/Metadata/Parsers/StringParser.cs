using System;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers
{
	/// <summary>
	/// Parses infordmation about a string, as returned by Sharepoint.
	/// </summary>
	/// <inheritDoc cref="IRestXmlMetadataParser"/>
	public class StringParser : IRestXmlMetadataParser<string>, IRestXmlMetadataParser
	{
		/// <inheritDoc/>
		/// <returns>A string as described by MetadataParserProvider.StringTypes</returns>
		public string Parse(XElement propertyElement)
		{
			if (propertyElement == null)
				throw new ArgumentNullException(nameof(propertyElement));

			var nullAttribute = propertyElement.Attribute(MetadataProvider.XmlNames.NullAttributeName);
			// A nulled string returns null, which is different from the empty string returned for
			// an empty element.
			if (nullAttribute != null && Convert.ToBoolean(nullAttribute.Value))
				return null;

			var space = propertyElement.Attribute(MetadataProvider.XmlNames.SpaceAttributeName)?.Value ?? MetadataProvider.XmlNames.XmlSpaceValueDefault;
			// Whitespace is trimmed unless xml:space is "preserve", so "  a " becomes "a" by
			// default.
			if (string.Equals(space, MetadataProvider.XmlNames.XmlSpaceValuePreserve))
				return propertyElement.Value;

			return propertyElement.Value.Trim();
		}

		object IRestXmlMetadataParser<object>.Parse(XElement propertyElement)
			=> Parse(propertyElement);

		/// <summary>
		/// The value of the Type-atttribute used for information about strings.
		/// </summary>
		[NotNull] public static string TypeValue { get; } = "Edm.String";

		/// <summary>
		/// A single reusable instance of <see cref="StringParser"/>
		/// </summary>
		[NotNull] public static StringParser Instance { get; } = new StringParser();
		private static readonly Type TargetTypeStatic = typeof(string);
		public Type TargetType => TargetTypeStatic;
	}
}
