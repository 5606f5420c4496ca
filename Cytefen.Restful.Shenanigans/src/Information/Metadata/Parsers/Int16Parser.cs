using System;
using System.Globalization;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers
{
	/// <summary>
	/// Parses infordmation about 16 bit integers, as returned by Sharepoint.
	/// </summary>
	/// <inheritDoc cref="IRestXmlMetadataParser"/>
	public class Int16Parser : IRestXmlMetadataParser<short>, IRestXmlMetadataParser
	{
		/// <inheritDoc/>
		/// <returns>A 16 bit integer as described by MetadataParserProvider.Int16Types</returns>
		public short Parse(XElement propertyElement)
		{
			if (propertyElement == null)
				throw new ArgumentNullException(nameof(propertyElement));

			// Values outside -32768 to 32767 throw an OverflowException.
			return Convert.ToInt16(propertyElement.Value, CultureInfo.InvariantCulture);
		}

		object IRestXmlMetadataParser<object>.Parse(XElement propertyElement)
			=> Parse(propertyElement);

		/// <summary>
		/// The value of the Type-atttribute used for information about 16 bit integers.
		/// </summary>
		[NotNull] public static string TypeValue { get; } = "Edm.Int16";

		/// <summary>
		/// A single reusable instance of <see cref="Int16Parser"/>
		/// </summary>
		[NotNull] public static Int16Parser Instance { get; } = new Int16Parser();

		private static readonly Type TargetTypeStatic = typeof(short);
		public Type TargetType => TargetTypeStatic;
	}
}
