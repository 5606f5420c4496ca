using System;
using System.Globalization;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers
{
	/// <summary>
	/// Parses infordmation about a DateTime, as returned by Sharepoint.
	/// </summary>
	/// <inheritDoc cref="IRestXmlMetadataParser"/>
	public class DateTimeParser : IRestXmlMetadataParser<DateTime>, IRestXmlMetadataParser
	{
		/// <inheritDoc/>
		/// <returns>A DateTime as described by MetadataParserProvider.DateTimeTypes</returns>
		public DateTime Parse(XElement propertyElement)
		{
			if (propertyElement == null)
				throw new ArgumentNullException(nameof(propertyElement));

			// The text is read with the invariant culture, so the result does not depend on the
			// local date format. Text that cannot be read throws a FormatException.
			return Convert.ToDateTime(propertyElement.Value, CultureInfo.InvariantCulture);
		}

		object IRestXmlMetadataParser<object>.Parse(XElement propertyElement)
			=> Parse(propertyElement);

		/// <summary>
		/// The value of the Type-atttribute used for information about dates.
		/// </summary>
		[NotNull]
		public static string TypeValue { get; } = "Edm.DateTime";

		/// <summary>
		/// A single reusable instance of <see cref="DateTimeParser"/>
		/// </summary>
		[NotNull]
		public static DateTimeParser Instance { get; } = new DateTimeParser();

		private static readonly Type TargetTypeStatic = typeof(DateTime);
		public Type TargetType => TargetTypeStatic;
	}
}
