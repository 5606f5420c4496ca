/*
 * Extends the item snapshot with a Metadata dictionary and builds it either from a JSON-derived
 * key/value dictionary or from an Atom entry element. RestJsonFactory maps a fixed set of keys
 * onto the inherited properties and stores the same dictionary as Metadata. It then builds the
 * REST URL from a parent list URL and the item id. The XML RestXmlFactory hides the inherited one
 * and follows the base factory's order for the folder and file links, properties and URL. It also
 * lets a caller supply the file information, merges caller metadata into the metadata parsed from
 * the entry, and does not reject a missing REST URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CommunityToolkit.Diagnostics;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Extensions;
using Cytefen.Restful.Shenanigans.Extensions.Parsing;
using Cytefen.Restful.Shenanigans.Information.File;
using Cytefen.Restful.Shenanigans.Information.Folder;
using Cytefen.Restful.Shenanigans.Information.Metadata;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Item;

[PublicAPI]
public class ItemInformationWithMetadata : ItemInformation {
    /// <summary>
    /// Protected like the base constructor, so construction stays inside the factories and
    /// subclasses.
    /// </summary>
    protected ItemInformationWithMetadata() {}
    /// <summary>
    /// Assigned only by the two factories in this class: the JSON factory stores the caller's
    /// dictionary itself, the XML factory stores parsed or merged metadata.
    /// </summary>
    [PublicAPI, NotNull] public IReadOnlyDictionary<string, object> Metadata { get; private set; }

    [PublicAPI]
    public static class RestJsonFactory {
        [PublicAPI]
        public static ItemInformationWithMetadata Create(
            string? parentListRestUrl,
            Dictionary<string, object> data)
        {
            // Keys are matched exactly as written, e.g. "FSObjType" and "Created_x0020_Date".
            // AuthorId, EditorId, GUID, Folder and File are never assigned here and keep 0, 0,
            // Guid.Empty, null and null.
            var item = new ItemInformationWithMetadata {
                ContentTypeId = data.GetValueOrDefaultAsString("ContentTypeId"),
                FileRef = data.GetValueOrDefaultAsString("FileRef"),
                Id = data.GetValueOrDefaultAsInt("ID", -1),
                FileSystemObjectType = data.GetValueOrDefaultAsInt("FSObjType", -1),
                Title = data.GetValueOrDefaultAsString("Title"),
                Created = ParsingExtensions.JsonValueParsers.ToDateTime(
                    data.GetValueOrDefaultAsString("Created_x0020_Date")),
                Modified = ParsingExtensions.JsonValueParsers.ToDateTime(
                    data.GetValueOrDefaultAsString("Modified")),
                Metadata = data
            };

            // Without a non-blank parent URL, ObjectRestUrl stays null. With one, an item whose ID
            // is 42 has the parent URL combined with "Items(42)".
            if (!string.IsNullOrWhiteSpace(parentListRestUrl))
                item.ObjectRestUrl = UrlUtilities.UrlTools.CombineUrls(parentListRestUrl,
                                                                      $"Items({item.Id})");
            return item;
        }
    }


    /// <summary>
    /// The new modifier hides ItemInformation.RestXmlFactory, so
    /// ItemInformationWithMetadata.RestXmlFactory.Create binds here and returns the subtype.
    /// </summary>
    [PublicAPI]
    public new static class RestXmlFactory {
        /// <summary>
        /// Repeats the base class's names except XmlNameSpace; each value is built from the same
        /// namespace and local name, so elements match under either set.
        /// </summary>
        [PublicAPI]
        public static new class XmlNames {
            [PublicAPI, NotNull]
            public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";

            [PublicAPI, NotNull]
            public static readonly XNamespace MetadataNameSpace =
                "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

            [PublicAPI, NotNull]
            public static readonly XNamespace PropertyNameSpace =
                "http://schemas.microsoft.com/ado/2007/08/dataservices";

            [PublicAPI, NotNull] public static readonly XName Entry = RootNameSpace + "entry";
            [PublicAPI, NotNull] public static readonly XName RestId = RootNameSpace + "id";
            [PublicAPI, NotNull] public static readonly XName Content = RootNameSpace + "content";
            [PublicAPI, NotNull] public static readonly XName Link = RootNameSpace + "link";
            [PublicAPI, NotNull] public static readonly XName LinkTitle = "title";
            [PublicAPI, NotNull] public static readonly XName Inline = MetadataNameSpace + "inline";
            [PublicAPI, NotNull] public static readonly XName Properties = MetadataNameSpace + "properties";

            [PublicAPI, NotNull]
            public static readonly XName FileSystemObjectType = PropertyNameSpace + "FileSystemObjectType";

            [PublicAPI, NotNull] public static readonly XName Id = PropertyNameSpace + "Id";

            [PublicAPI, NotNull]
            public static readonly XName ServerRedirectedEmbedUri = PropertyNameSpace + "ServerRedirectedEmbedUri";

            [PublicAPI, NotNull]
            public static readonly XName ServerRedirectedEmbedUrl = PropertyNameSpace + "ServerRedirectedEmbedUrl";

            [PublicAPI, NotNull] public static readonly XName ContentTypeId = PropertyNameSpace + "ContentTypeId";

            [PublicAPI, NotNull]
            public static readonly XName ComplianceAssetId = PropertyNameSpace + "ComplianceAssetId";

            [PublicAPI, NotNull] public static readonly XName Title = PropertyNameSpace + "Title";

            [PublicAPI, NotNull]
            public static readonly XName SharedWithUsersId = PropertyNameSpace + "SharedWithUsersId";

            [PublicAPI, NotNull]
            public static readonly XName SharedWithDetails = PropertyNameSpace + "SharedWithDetails";

            [PublicAPI, NotNull] public static readonly XName ID = PropertyNameSpace + "ID";
            [PublicAPI, NotNull] public static readonly XName Created = PropertyNameSpace + "Created";
            [PublicAPI, NotNull] public static readonly XName AuthorId = PropertyNameSpace + "AuthorId";
            [PublicAPI, NotNull] public static readonly XName Modified = PropertyNameSpace + "Modified";
            [PublicAPI, NotNull] public static readonly XName EditorId = PropertyNameSpace + "EditorId";

            [PublicAPI, NotNull]
            public static readonly XName OData__CopySource = PropertyNameSpace + "OData__CopySource";

            [PublicAPI, NotNull]
            public static readonly XName CheckoutUserId = PropertyNameSpace + "CheckoutUserId";

            [PublicAPI, NotNull]
            public static readonly XName OData__UIVersionString = PropertyNameSpace + "OData__UIVersionString";

            [PublicAPI, NotNull] public static readonly XName GUID = PropertyNameSpace + "GUID";
            [PublicAPI, NotNull] public static readonly XName FileRef = PropertyNameSpace + "FileRef";
        }

        /// <summary>
        /// Create <see cref="ItemInformationWithMetadata"/> from a given entry element.
        /// </summary>
        /// <param name="entryElement">Entry element.</param>
        /// <param name="additionalMetadata">Additional metadata that are added to the metadata found on the
        /// entryElement. Keys already present on the entryElement are kept.</param>
        /// <param name="fileInformation">The file information. If this is <c>null</c> the content will be checked for a file element.</param>
        /// <param name="listItemRestUrlOverride">List item REST URL override.</param>
        [PublicAPI]
        public static ItemInformationWithMetadata Create([NotNull] XElement entryElement,
                                                         Dictionary<string, object>? additionalMetadata = null,
                                                         FileInformation? fileInformation = null,
                                                         string? listItemRestUrlOverride = null) {
            if (entryElement == null) throw new ArgumentNullException(nameof(entryElement));
            // Same Folder link lookup as the base factory: the first link titled "Folder", then
            // its inline entry; absent pieces leave the folder null.
            XElement? folderElement = entryElement.Elements(XmlNames.Link)
                                          .FirstOrDefault(l => l.Attribute(XmlNames.LinkTitle)
                                                                ?.Value == "Folder")
                                         ?.Element(XmlNames.Inline)
                                         ?.Element(XmlNames.Entry);

            FolderInformation? folderInformation = folderElement == null
                ? null
                : FolderInformation.RestXmlFactory.Create(folderElement);

            XElement? fileElement = entryElement.Elements(XmlNames.Link)
                                        .FirstOrDefault(l => l.Attribute(XmlNames.LinkTitle)
                                                              ?.Value == "File")
                                       ?.Element(XmlNames.Inline)
                                       ?.Element(XmlNames.Entry);
            // The File link is always located, but it is parsed only when the caller passed no
            // fileInformation, so a supplied value takes precedence over the inlined entry.
            fileInformation ??= fileElement == null 
                ? null 
                : FileInformation.RestXmlFactory.Create(fileElement);
            
            // Metadata is parsed before the properties check, so this runs even for an entry that
            // is then rejected as malformed.
            IReadOnlyDictionary<string, object> metadata = MetadataProvider.ParseMetadata(entryElement);

            // With no additional metadata, the parsed dictionary is stored as returned.
            if (additionalMetadata is not null) {
                // The copy uses the default string comparer, whatever comparer the parsed metadata
                // uses, so the key test in the merge below is case-sensitive.
                var mergedMetadata = new Dictionary<string, object>(metadata.ToDictionary(key => key.Key,
                                                                                          val => val.Value));
                // Keys from the entry win. With entry {Title: "A"} and additional {Title: "B",
                // Extra: 1}, the result is {Title: "A", Extra: 1}.
                foreach (KeyValuePair<string, object> pair in additionalMetadata) {
                    if (!mergedMetadata.ContainsKey(pair.Key))
                        mergedMetadata.Add(pair.Key, pair.Value);
                }

                metadata = mergedMetadata;
            }   

            XElement? properties = entryElement.Element(XmlNames.Content)
                                       ?.Element(XmlNames.Properties);

            // A missing content or properties element throws here, as in the base factory.
            if (properties == null)
                throw new MalformedXmlException("ItemInformation.RestXmlFactory: Can't find entry.content.properties",
                                                entryElement);

            // When the lookup yields null, Id becomes 0.
            int itemId = properties.GetElementValueAsInt(XmlNames.Id) ?? 0;

            // No check follows. When neither the override nor the entry yields a URL,
            // ObjectRestUrl is left null or blank instead of throwing as the base factory does.
            string? restUrl = string.IsNullOrWhiteSpace(listItemRestUrlOverride)
                ? RestfulUrlTools.DetermineListItemRestUrlFromEntryElement(entryElement)
                : listItemRestUrlOverride;

            // Defaults match the base factory: 0 for the int fields, DateTime.MinValue for dates
            // and Guid.Empty for GUID when a lookup yields no value.
            var allInfo = new ItemInformationWithMetadata {
                ObjectRestUrl = restUrl,
                FileSystemObjectType = properties.GetElementValueAsInt(XmlNames.FileSystemObjectType) ?? 0,
                Id = itemId,
                ContentTypeId = properties.GetElementAsStringWithNullCheck(XmlNames.ContentTypeId),
                Title = properties.GetElementAsStringWithNullCheck(XmlNames.Title),
                Created = XElementExtensions.GetElementValueAsDateTime(properties, XmlNames.Created) ?? DateTime.MinValue,
                AuthorId = properties.GetElementValueAsInt(XmlNames.AuthorId) ?? 0,
                Modified = XElementExtensions.GetElementValueAsDateTime(properties, XmlNames.Modified) ?? DateTime.MinValue,
                EditorId = properties.GetElementValueAsInt(XmlNames.EditorId) ?? 0,
                GUID = XElementExtensions.GetElementValueAsGuid(properties, XmlNames.GUID) ?? Guid.Empty,
                Folder = folderInformation,
                File = fileInformation,
                FileRef = properties.GetElementAsStringWithNullCheck(XmlNames.FileRef),
                Metadata = metadata
            };

            return allInfo;
        }
    }
}
