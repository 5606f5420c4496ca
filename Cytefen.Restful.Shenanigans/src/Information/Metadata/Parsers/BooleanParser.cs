using System;
using System.Globalization;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers
{
	/// <summary>
	/// Parses infordmation about a boolean, as returned by Sharepoint.
	/// </summary>
	/// <inheritDoc cref="IRestXmlMetadataParser"/>
	public class BooleanParser : IRestXmlMetadataParser<bool>, IRestXmlMetadataParser
	{
		/// <inheritDoc/>
		/// <returns>A boolean as described by MetadataParserProvider.BooleanTypes</returns>
		public bool Parse(XElement propertyElement)
		{
			if (propertyElement == null)
				throw new ArgumentNullException(nameof(propertyElement));

			// The text must be "True" or "False" in any letter case. Any other text throws a
			// FormatException.
			return Convert.ToBoolean(propertyElement.Value, CultureInfo.InvariantCulture);
		}

		object IRestXmlMetadataParser<object>.Parse(XElement propertyElement)
			=> Parse(propertyElement);

		/// <summary>
		/// The value of the Type-atttribute used for information about booleans.
		/// </summary>
		[NotNull]
		public static string TypeValue { get; } = "Edm.Boolean";

		/// <summary>
		/// A single reusable instance of <see cref="BooleanParser"/>
		/// </summary>
		[NotNull]
		public static BooleanParser Instance { get; } = new BooleanParser();

		private static readonly Type TargetTypeStatic = typeof(bool);
		public Type TargetType => TargetTypeStatic;
	}
}
