using System;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers
{
	/// <summary>
	/// Parses infordmation about Guids, as returned by Sharepoint.
	/// </summary>
	/// <inheritDoc cref="IRestXmlMetadataParser"/>
	public class GuidParser : IRestXmlMetadataParser<Guid>, IRestXmlMetadataParser
	{
		/// <inheritDoc/>
		/// <returns>A Guid as described by MetadataParserProvider.GuidTypes</returns>
		public Guid Parse(XElement propertyElement)
		{
			if (propertyElement == null)
				throw new ArgumentNullException(nameof(propertyElement));

			// Guid.Parse takes the usual formats, with or without braces or hyphens. Other text
			// throws a FormatException.
			return Guid.Parse(propertyElement.Value);
		}

		object IRestXmlMetadataParser<object>.Parse(XElement propertyElement)
			=> Parse(propertyElement);

		/// <summary>
		/// The value of the Type-atttribute used for information about Guids.
		/// </summary>
		[NotNull]
		public static string TypeValue { get; } = "Edm.Guid";

		/// <summary>
		/// A single reusable instance of <see cref="GuidParser"/>
		/// </summary>
		[NotNull]
		public static GuidParser Instance { get; } = new GuidParser();

		private static readonly Type TargetTypeStatic = typeof(Guid);
		public Type TargetType => TargetTypeStatic;
	}
}
