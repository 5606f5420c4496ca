using System;
using System.Globalization;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers
{
	/// <summary>
	/// Parses infordmation about Doubles, as returned by Sharepoint.
	/// </summary>
	/// <inheritDoc cref="IRestXmlMetadataParser"/>
	public class DoubleParser : IRestXmlMetadataParser<double>, IRestXmlMetadataParser
	{
		/// <inheritDoc/>
		/// <returns>A Double as described by MetadataParserProvider.DoubleTypes</returns>
		public double Parse(XElement propertyElement)
		{
			if (propertyElement == null)
				throw new ArgumentNullException(nameof(propertyElement));

			// The invariant culture reads "." as the decimal point, so "1.5" gives 1.5 on any
			// machine.
			return Convert.ToDouble(propertyElement.Value, CultureInfo.InvariantCulture);
		}

		object IRestXmlMetadataParser<object>.Parse(XElement propertyElement)
			=> Parse(propertyElement);

		/// <summary>
		/// The value of the Type-atttribute used for information about Doubles.
		/// </summary>
		[NotNull] public static string TypeValue { get; } = "Edm.Double";

		/// <summary>
		/// A single reusable instance of <see cref="DoubleParser"/>
		/// </summary>
		[NotNull] public static DoubleParser Instance { get; } = new DoubleParser();

		private static readonly Type TargetTypeStatic = typeof(double);
		public Type TargetType => TargetTypeStatic;
	}
}
