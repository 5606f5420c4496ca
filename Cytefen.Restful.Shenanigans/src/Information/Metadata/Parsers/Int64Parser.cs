using System;
using System.Globalization;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers
{
	/// <summary>
	/// Parses infordmation about 64 bit integers, as returned by Sharepoint.
	/// </summary>
	/// <inheritDoc cref="IRestXmlMetadataParser"/>
	public class Int64Parser : IRestXmlMetadataParser<long>, IRestXmlMetadataParser
	{
		/// <inheritDoc/>
		/// <returns>A 64 bit integer as described by MetadataParserProvider.Int64Types</returns>
		public long Parse(XElement propertyElement)
		{
			if (propertyElement == null)
				throw new ArgumentNullException(nameof(propertyElement));

			// Values outside the Int64 range throw an OverflowException, and text that is not a
			// number throws a FormatException.
			return Convert.ToInt64(propertyElement.Value, CultureInfo.InvariantCulture);
		}

		object IRestXmlMetadataParser<object>.Parse(XElement propertyElement)
			=> Parse(propertyElement);

		/// <summary>
		/// The value of the Type-atttribute used for information about 64 bit integers.
		/// </summary>
		[NotNull]
		public static string TypeValue { get; } = "Edm.Int64";

		/// <summary>
		/// A single reusable instance of <see cref="Int64Parser"/>
		/// </summary>
		[NotNull]
		public static Int64Parser Instance { get; } = new Int64Parser();

		private static readonly Type TargetTypeStatic = typeof(long);
		public Type TargetType => TargetTypeStatic;
	}
}
