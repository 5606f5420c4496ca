using System;
using System.Globalization;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers
{
	/// <summary>
	/// Parses infordmation about Bytes, as returned by Sharepoint.
	/// </summary>
	/// <inheritDoc cref="IRestXmlMetadataParser"/>
	public class ByteParser : IRestXmlMetadataParser<byte>, IRestXmlMetadataParser
	{
		/// <inheritDoc/>
		/// <returns>A Byte as described by MetadataParserProvider.ByteTypes</returns>
		public byte Parse(XElement propertyElement)
		{
			if (propertyElement == null)
				throw new ArgumentNullException(nameof(propertyElement));

			// Values outside 0 to 255 throw an OverflowException, and text that is not a number
			// throws a FormatException.
			return Convert.ToByte(propertyElement.Value, CultureInfo.InvariantCulture);
		}

		object IRestXmlMetadataParser<object>.Parse(XElement propertyElement)
			=> Parse(propertyElement);

		/// <summary>
		/// The value of the Type-atttribute used for information about Bytes.
		/// </summary>
		[NotNull] public static string TypeValue { get; } = "Edm.Byte";

		/// <summary>
		/// A single reusable instance of <see cref="ByteParser"/>
		/// </summary>
		[NotNull] public static ByteParser Instance { get; } = new ByteParser();

		private static readonly Type TargetTypeStatic = typeof(byte);
		public Type TargetType => TargetTypeStatic;
	}
}
