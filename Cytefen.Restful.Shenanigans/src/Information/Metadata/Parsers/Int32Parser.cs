using System;
using System.Globalization;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers
{
	/// <summary>
	/// Parses infordmation about 32 bit integers, as returned by Sharepoint.
	/// </summary>
	/// <inheritDoc cref="IRestXmlMetadataParser"/>
	public class Int32Parser : IRestXmlMetadataParser<int>, IRestXmlMetadataParser
	{
		/// <inheritDoc/>
		/// <returns>A 32 bit integer as described by MetadataParserProvider.Int32Types</returns>
		public int Parse(XElement propertyElement)
		{
			if (propertyElement == null)
				throw new ArgumentNullException(nameof(propertyElement));

			// Values outside the Int32 range throw an OverflowException, and text that is not a
			// number throws a FormatException.
			return Convert.ToInt32(propertyElement.Value, CultureInfo.InvariantCulture);
		}

		object IRestXmlMetadataParser<object>.Parse(XElement propertyElement)
			=> Parse(propertyElement);

		/// <summary>
		/// The value of the Type-atttribute used for information about 32 bit integers.
		/// </summary>
		[NotNull]
		public static string TypeValue { get; } = "Edm.Int32";

		/// <summary>
		/// A single reusable instance of <see cref="Int32Parser"/>
		/// </summary>
		[NotNull]
		public static Int32Parser Instance { get; } = new Int32Parser();

		private static readonly Type TargetTypeStatic = typeof(int);
		public Type TargetType => TargetTypeStatic;
	}
}
