using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Cytefen.MagicMirror;
using JetBrains.Annotations;
using Cytefen.Restful.Shenanigans.Extensions;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.List;

namespace Cytefen.Restful.Shenanigans.Information.Metadata.Parsers
{
	/// <summary>
	/// Parser for Sharepoint collections
	/// </summary>
	/// <inheritdoc cref="IRestXmlMetadataParser"/>
	public class CollectionParser : IRestXmlMetadataParser
	{
		/// <summary>
		/// Reference to the "&lt;metadata:element /&gt;"-element's full name, with namespace part
		/// </summary>
		private static readonly XName CollectionElementName = ListInformation.RestXmlFactory.XmlNames.PropertyNameSpace + "element";

		/// <inheritdoc cref="IRestXmlMetadataParser"/>
		public object Parse(XElement propertyElement)
		{
			if (propertyElement == null)
				throw new ArgumentNullException(nameof(propertyElement));

			var typeAttribute = propertyElement
				.Attribute(MetadataProvider.XmlNames.TypeAttributeName)?.Value ??
			                    StringParser.TypeValue;

			// With no "(", IndexOf returns -1 and Substring(0) keeps the whole string.
			// "Collection(Edm.Int32)" gives "Edm.Int32".
			var indexOfParenthesis = typeAttribute.IndexOf('(');
			var collectionType = typeAttribute.Substring(indexOfParenthesis + 1)
				.TrimEnd(')');

			var collectionElements = propertyElement.Elements(CollectionElementName);

			// An element type with no registered parser throws, even when the collection is empty.
			if (!UniversalParser.MetadataParserMethodIndex.TryGetValue(collectionType, out var parser))
				throw new MetadataParsingException(propertyElement, "CollectionParser does not know how to parse metadata of type: " + typeAttribute + ".");

			var parsedObjects = collectionElements
				.Select(parser.Parse).ToList();

			// An empty collection returns a typed empty array, such as int[] for Edm.Int32,
			// instead of an empty list of objects.
			if (!parsedObjects.Any())
			{
				var targetType = parser.TargetType;
				var emptyMethodInfo = typeof(Array).GetMethod(nameof(Array.Empty), BindingFlags.Public | BindingFlags.Static).MakeGenericMethod(targetType);
				var emptyCollection = emptyMethodInfo.Invoke(null, null);

				return emptyCollection;
			}

			// Do a little extra ninja-work here to get the object correctly converted for you to a generic list with the correct type
			// in the event that the collection contain <some_type>, as opposed to just plain objects or something
			var firstObject = parsedObjects.FirstOrDefault();
			// The element type is taken from the first item alone, so every item is expected to
			// share that type.
			if (firstObject != null)
			{
				var typeInformation = AssemblyIndexer.GetTypeDetails(firstObject);
				return ValueConverter.ConvertEnumerable(parsedObjects, typeInformation);
			}
			// Reached only when the first parsed item is null. The list of objects is then
			// returned unconverted.
			return parsedObjects;
		}

		public Type TargetType => TargetTypeStatic;
		private static readonly Type TargetTypeStatic = typeof(Enumerable);

		/// <summary>
		/// A single reusable instance of <see cref="CollectionParser"/>
		/// </summary>
		[NotNull] public static CollectionParser Instance { get; } = new CollectionParser();
	}
}
