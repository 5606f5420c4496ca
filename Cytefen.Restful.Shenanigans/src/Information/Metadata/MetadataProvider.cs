using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Information.Item;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.Restful.Shenanigans.Extensions;
using Cytefen.Extensions.Caching.Memory;
using Cytefen.HttpClients;
using JetBrains.Annotations;

using Cytefen.Restful.Shenanigans.Information.Metadata.Parsers;

namespace Cytefen.Restful.Shenanigans.Information.Metadata
{
	/// <summary>
	/// Retrieves the Sharepoint Metadata for an Item
	/// </summary>
	/// <remarks>
	/// MetadataProviders are cached per ContextProvider, see <see cref="GetOrCreateMetadataProviderForAzureContextProvider"/>.
	/// </remarks>
	[PublicAPI]
	public class MetadataProvider
	{
		/// <summary>
		/// Get a MetadataProvier for an AzureContextProvider, either new or cached
		/// </summary>
		/// <param name="contextProvider">The ContextProvider for which the MetadataProvider will supply metadata</param>
		/// <returns>A MetadataProvider for the given contextProvider.</returns>
		[NotNull] public static MetadataProvider GetOrCreateMetadataProviderForAzureContextProvider(CytefenHttpClientProvider contextProvider)
		{
			// The check runs before the cache lookup because the provider is the cache key.
			if (contextProvider == null) throw new ArgumentNullException(nameof(contextProvider));

			// Gives one MetadataProvider per client provider, so later calls with the same
			// provider reuse the first instance.
			return PerAzureContextProviderMetadataProviderCache.GetOrAdd(contextProvider,
				ce =>
				{
					// The entry expires 24 hours after it is created, not after its last use, so a
					// provider is rebuilt at most once a day.
					ce.AbsoluteExpirationRelativeToNow = CacheTimeToLive;
					return new MetadataProvider(contextProvider);
				});
		}

		/// <summary>
		/// This cache is isolated, so its entries do not mix with other caches in the process.
		/// </summary>
		[NotNull]
		private static readonly IAppCache PerAzureContextProviderMetadataProviderCache = CachingHelpers.CreateIsolatedMemoryAppCache();
		private static readonly TimeSpan CacheTimeToLive = TimeSpan.FromHours(24);

		[NotNull]
		private readonly CytefenHttpClientProvider _contextProvider;

		/// <summary>
		/// Create a MetadataProvider
		/// </summary>
		/// <param name="contextProvider">The ContextProvider for which the MetadataProvider will supply metadata</param>
		public MetadataProvider(CytefenHttpClientProvider contextProvider)
		{
			// Calling this constructor directly skips the cache, so each call yields a separate
			// instance.
			_contextProvider = contextProvider ?? throw new ArgumentNullException(nameof(contextProvider));
		}

		/// <summary>
		/// Asynchronously retrieves and parses a list item's metadata
		/// </summary>
		/// <param name="itemInformation">An ItemInformation object, describing the item to retreive metadata for</param>
		/// <returns>A dictionary with the the field names as keys and the values as values formatted according to the Sharepoint documentation.</returns>
		public async Task<IReadOnlyDictionary<string, object>> GetMetadataAsync(ItemInformation itemInformation)
		{
			if (itemInformation == null)
				throw new ArgumentNullException(nameof(itemInformation));

			// Create rest-url. Expand all the metadata you need here
			var restUrl = itemInformation.ObjectRestUrl;
			// The view fields are listed by name, and the trailing "*" then adds all remaining
			// fields. For example, fields A and B give "?$select=A,B,*".
			var selectParameters = string.Join(",", ItemOperationProvider.ViewFields);
			restUrl += $"?$select={selectParameters},*";

			// The client is disposed when the method returns, after the response has been read
			// into XML.
			using var client = await _contextProvider.GetCytefenHttpClientAsync(restUrl).ConfigureAwait(false);
			var itemEntry = await client.GetXElementAsync(restUrl).ConfigureAwait(false);
			return ParseMetadata(itemEntry);
		}

		/// <summary>
		/// Asynchronously retrieves and parses a list item's document metadata
		/// </summary>
		/// <param name="itemInformation">An ItemInformation object, describing the item to retreive metadata for</param>
		/// <returns>A dictionary with the the field names as keys and the values as values formatted according to the Sharepoint documentation.</returns>
		public async Task<IReadOnlyDictionary<string, object>> GetDocumentMetadataAsync(ItemInformation itemInformation)
		{
			if (itemInformation == null)
				throw new ArgumentNullException(nameof(itemInformation));

			// Create rest-url. Expand all the metadata you need here
			var restUrl = $"{itemInformation.ObjectRestUrl}/File/ListItemAllFields";
			// The path goes through the file to reach its list item, so this only works for
			// documents.
			var selectParameters = string.Join(",", ItemOperationProvider.ViewFields);
			restUrl += $"?$select={selectParameters},*";

			using var client = await _contextProvider.GetCytefenHttpClientAsync(restUrl).ConfigureAwait(false);
			var itemEntry = await client.GetXElementAsync(restUrl).ConfigureAwait(false);
			return ParseMetadata(itemEntry);
		}

		/// <summary>
		/// Asynchronously retrieves and parses a list item's folder metadata
		/// </summary>
		/// <param name="itemInformation">An ItemInformation object, describing the item to retreive metadata for</param>
		/// <returns>A dictionary with the the field names as keys and the values as values formatted according to the Sharepoint documentation.</returns>
		public async Task<IReadOnlyDictionary<string, object>> GetFolderMetadataAsync(ItemInformation itemInformation)
		{
			if (itemInformation == null)
				throw new ArgumentNullException(nameof(itemInformation));

			// Create rest-url. Expand all the metadata you need here
			var restUrl = $"{itemInformation.ObjectRestUrl}/Folder/ListItemAllFields";
			// The path goes through the folder to reach its list item, so this only works for
			// folders.
			var selectParameters = string.Join(",", ItemOperationProvider.ViewFields);
			restUrl += $"?$select={selectParameters},*";

			using var client = await _contextProvider.GetCytefenHttpClientAsync(restUrl).ConfigureAwait(false);
			var itemEntry = await client.GetXElementAsync(restUrl).ConfigureAwait(false);
			return ParseMetadata(itemEntry);
		}

		/// <summary>
		/// Parse a list item's metadata, as retreived from a request to Sharepoint's REST API. (<see cref="CytefenHttpExtensions.GetXElementAsync"/>)
		/// </summary>
		/// <param name="itemEntry">The XML object, as retrieved from <see cref="CytefenHttpExtensions.GetXElementAsync"/></param>
		/// <returns>A dictionary with the the field names as keys and the values as values formatted according to the Sharepoint documentation.</returns>
		[NotNull]
		internal static IReadOnlyDictionary<string, object> ParseMetadata(XElement itemEntry)
		{
			if (itemEntry == null)
				throw new ArgumentNullException(nameof(itemEntry));

			// Find the properties-xml element
			var properties = itemEntry.Element(XmlNames.Content)
						?.Element(XmlNames.Properties);

			// A response with no content or properties element is rejected instead of returning an
			// empty dictionary.
			if (properties == null)
				throw new MalformedXmlException("MetadataProvider: Can't find entry.content.properties", itemEntry);

			// Fetch all property-elements
			var propertyElements = properties.Elements();

			// Create dictionary to store all returned metadata in
			var metadata = new Dictionary<string, object>();

			// Iterate over all property elements, parsing and storing them in the dictionary
			foreach (var propertyElement in propertyElements)
			{
				// Get field internal name
				var key = propertyElement.Name.LocalName;

				// If marked as  nullable and nulled, store it as null in the dictionary
				var nullAttribute = propertyElement.Attribute(XmlNames.NullAttributeName);
				// Only a null attribute that reads as true stores null. A value that cannot be
				// read as a boolean makes Convert.ToBoolean throw.
				if (nullAttribute != null && Convert.ToBoolean(nullAttribute.Value))
				{
					// An indexer is used, so a repeated field name overwrites the earlier value
					// instead of throwing.
					metadata[key] = null;
				}
				else
				{
					// Parsing errors are not caught here, so one bad field fails the whole item.
					var value = UniversalParser.Instance.Parse(propertyElement);

					// Store in dictionary
					metadata[key] = value;
				}
			}

			// The dictionary keys are the XML local names, and the namespace is dropped.
			return metadata;
		}

		/// <summary>
		/// These are the Atom and OData namespaces and names used to read entries from the REST
		/// responses.
		/// </summary>
		internal static class XmlNames
		{
			[NotNull] public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";
			[NotNull] public static readonly XNamespace XmlNameSpace = "http://www.w3.org/XML/1998/namespace";
			[NotNull] public static readonly XNamespace MetadataNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
			[NotNull] public static readonly XNamespace PropertyNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices";

			[NotNull] public static readonly XName Entry = RootNameSpace + "entry";
			[NotNull] public static readonly XName RestId = RootNameSpace + "id";
			[NotNull] public static readonly XName Content = RootNameSpace + "content";
			[NotNull] public static readonly XName Link = RootNameSpace + "link";
			[NotNull] public static readonly XName LinkTitle = "title";

			[NotNull] public static readonly XName Inline = MetadataNameSpace + "inline";
			[NotNull] public static readonly XName Properties = MetadataNameSpace + "properties";

			[NotNull] public static readonly XName NullAttributeName = MetadataNameSpace + "null";
			[NotNull] public static readonly XName TypeAttributeName = MetadataNameSpace + "type";

			/// <summary>
			/// This is the xml:space attribute. Only "preserve" keeps surrounding whitespace in the
			/// parsers.
			/// </summary>
			[NotNull] public static readonly XName SpaceAttributeName = XmlNameSpace + "space";
			public static readonly string XmlSpaceValueDefault = "default";
			public static readonly string XmlSpaceValuePreserve = "preserve";
		}
	}
}
