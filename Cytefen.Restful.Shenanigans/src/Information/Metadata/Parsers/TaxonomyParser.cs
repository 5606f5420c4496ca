using System;
using System.Xml.Linq;
using JetBrains.Annotations;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Extensions;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers
{
    /// <summary>
    /// Parser for Taxonomy fields.
    /// </summary>
    /// <inheritdoc cref="IRestXmlMetadataParser"/>
    public class TaxonomyParser : IRestXmlMetadataParser<Guid?>, IRestXmlMetadataParser
	{
		// Reference to the "&lt;metadata:Label /&gt;"-element's full name, with namespace part
		private static readonly XName LabelElement = MetadataProvider.XmlNames.PropertyNameSpace + "Label";
		// Reference to the "&lt;metadata:TermGuid /&gt;"-element's full name, with namespace part
		private static readonly XName TermGuidElement = MetadataProvider.XmlNames.PropertyNameSpace + "TermGuid";
        // Reference to the "&lt;metadata:WssId /&gt;"-element's full name, with namespace part
        private static readonly XName WssIdElement = MetadataProvider.XmlNames.PropertyNameSpace + "WssId";

		/// <summary>
		/// The value of the Type-atttribute used for information about taxonomy fields.
		/// </summary>
		[NotNull]
        public static string TypeValue { get; } = "SP.Taxonomy.TaxonomyFieldValue";

		/// <summary>
		/// A single reusable instance of <see cref="TaxonomyParser"/>
		/// </summary>
		[NotNull]
        public static TaxonomyParser Instance { get; } = new TaxonomyParser();
		/// <summary>
		/// The target type is a nullable Guid because a term that cannot be read yields null.
		/// </summary>
		private static readonly Type TargetTypeStatic = typeof(Guid?);
		public Type TargetType => TargetTypeStatic;

		/// <inheritdoc/>
		/// <returns>A Guid corresponding to the Term's Guid.</returns>
		public Guid? Parse(XElement propertyElement)
		{
			if (propertyElement == null)
				throw new ArgumentNullException(nameof(propertyElement));

            // The label and WssId are not read. Only the term Guid is returned.
            try
            {
                // A missing or invalid term guid yields null
                return Guid.Parse(propertyElement.Element(TermGuidElement)!.Value);
            }
            catch (Exception)
            {
                // A missing TermGuid element throws a NullReferenceException and an unreadable
                // Guid throws a FormatException. Both are caught here, so neither reaches the
                // caller.
                return null;
            }
        }

        object IRestXmlMetadataParser<object>.Parse(XElement propertyElement)
	        => Parse(propertyElement);
    }
}
