/*
 * Turns one Atom entry element from a list-item REST response into an ItemInformation snapshot.
 * The nested RestXmlFactory holds the qualified XML names and two static entry points.
 * IsFolderItemElement inspects only the entry's content/properties. Create reads the inlined
 * Folder and File link entries through their own factories, then the item's properties, then
 * resolves the item's REST URL. The constructor and all setters are protected, so outside callers
 * can only read a populated object. Missing optional values fall back to defaults; a missing
 * properties element throws MalformedXmlException and an unresolvable REST URL throws
 * ArgumentException.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using CommunityToolkit.Diagnostics;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Extensions.Parsing;
using Cytefen.Restful.Shenanigans.Information.File;
using Cytefen.Restful.Shenanigans.Information.Folder;
using Cytefen.Restful.Shenanigans.Information.Metadata;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Item;

public class ItemInformation {
    /// <summary>
    /// Protected, so instances come only from the nested factory or from subclasses such as
    /// ItemInformationWithMetadata.
    /// </summary>
    protected ItemInformation() {}
    public string? ObjectRestUrl { get; protected set; }
    public FolderInformation? Folder { get; protected set; }
    public FileInformation? File { get; protected set; }
    /// <summary>
    /// Holds the raw numeric kind from the properties; IsFolderItemElement treats 1 as a folder,
    /// and Create stores 0 when the lookup yields no value.
    /// </summary>
    public int FileSystemObjectType { get; protected set; }
    public int Id { get; protected set; }
    public string? ContentTypeId { get; protected set; }
    public string? Title { get; protected set; }
    /// <summary>
    /// Created and Modified hold DateTime.MinValue when the lookup yields no value, so callers test
    /// against that value rather than null.
    /// </summary>
    public DateTime Created { get; protected set; }
    public int AuthorId { get; protected set; }
    public DateTime Modified { get; protected set; }
    public int EditorId { get; protected set; }
    public Guid GUID { get; protected set; }
    public string? FileRef { get; protected set; }

    [PublicAPI]
    public static class RestXmlFactory {
        [PublicAPI]
        public static class XmlNames {
            [PublicAPI, NotNull]
            public static readonly XNamespace XmlNameSpace = "http://www.w3.org/XML/1998/namespace";

            [PublicAPI, NotNull]
            public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";

            [PublicAPI, NotNull]
            public static readonly XNamespace MetadataNameSpace =
                "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

            [PublicAPI, NotNull]
            public static readonly XNamespace PropertyNameSpace =
                "http://schemas.microsoft.com/ado/2007/08/dataservices";

            /// <summary>
            /// Entry serves both for the outer element and for the entry nested inside a link's
            /// inline element.
            /// </summary>
            [PublicAPI, NotNull] public static readonly XName Entry = RootNameSpace + "entry";
            [PublicAPI, NotNull] public static readonly XName RestId = RootNameSpace + "id";
            [PublicAPI, NotNull] public static readonly XName Content = RootNameSpace + "content";
            [PublicAPI, NotNull] public static readonly XName Link = RootNameSpace + "link";
            /// <summary>
            /// Has no namespace, so it matches the plain title attribute on link elements, which is
            /// how the Folder and File links are told apart.
            /// </summary>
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
        /// Determines whether a given entry element is describing a folder item.
        /// </summary>
        /// <param name="entryElement">Entry element.</param>
        /// <returns><c>true</c> if entry element is describing a folder item; otherwise, <c>false</c>.</returns>
        [PublicAPI]
        public static bool IsFolderItemElement([NotNull] XElement entryElement) {
            if (entryElement == null) throw new ArgumentNullException(nameof(entryElement));

            XElement? properties = entryElement.Element(XmlNames.Content)
                                       ?.Element(XmlNames.Properties);

            // The null-conditional chain collapses to null when either content or properties is
            // absent, so both cases reach this throw.
            if (properties == null)
                throw new MalformedXmlException("ItemInformation.RestXmlFactory: Can't find entry.content.properties",
                                                entryElement);

            // A missing FileSystemObjectType yields null, which is not equal to 1, so such an
            // entry counts as not a folder instead of failing.
            return properties.GetElementValueAsInt(XmlNames.FileSystemObjectType) == 1;
        }

        /// <summary>
        /// Order matters: the folder and file entries are parsed first, so their factories run, and
        /// can throw, before the properties check below.
        /// </summary>
        [PublicAPI]
        public static ItemInformation Create([NotNull] XElement entryElement, string? listItemRestUrlOverride = null) {
            if (entryElement == null) throw new ArgumentNullException(nameof(entryElement));

            // Only the first link whose title is exactly "Folder" is used; if that link, its
            // inline element or the inner entry is absent, the chain gives null and Folder stays
            // null.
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

            // Same lookup as for the folder, keyed on the "File" link title.
            FileInformation? fileInformation = fileElement == null ? null : FileInformation.RestXmlFactory.Create(fileElement);

            XElement? properties = entryElement.Element(XmlNames.Content)
                                       ?.Element(XmlNames.Properties);

            if (properties == null)
                throw new MalformedXmlException("ItemInformation.RestXmlFactory: Can't find entry.content.properties",
                                                entryElement);

            // When the lookup yields null, Id becomes 0.
            int itemId = properties.GetElementValueAsInt(XmlNames.Id) ?? 0;

            // The override wins only when it holds non-whitespace text; for example an override of
            // "  " is ignored and the URL is derived from the entry element instead.
            string? restUrl = string.IsNullOrWhiteSpace(listItemRestUrlOverride)
                ? RestfulUrlTools.DetermineListItemRestUrlFromEntryElement(entryElement)
                : listItemRestUrlOverride;

            // Unlike missing properties, an unresolvable URL is reported as ArgumentException,
            // whose message points callers to the override parameter.
            if (string.IsNullOrWhiteSpace(restUrl))
                throw new ArgumentException(
                    "Could not determine a RestUrl to the given item. Consider using the listItemRestUrlOverride attribute");

            // Absent values map to defaults: 0 for the int fields, DateTime.MinValue for both
            // dates and Guid.Empty for GUID.
            var allInfo = new ItemInformation {
                ObjectRestUrl = restUrl,
                FileSystemObjectType = properties.GetElementValueAsInt(XmlNames.FileSystemObjectType) ?? 0,
                Id = itemId,
                ContentTypeId = properties.GetElementAsStringWithNullCheck(XmlNames.ContentTypeId),
                Title = properties.GetElementAsStringWithNullCheck(XmlNames.Title),
                Created = properties.GetElementValueAsDateTime(XmlNames.Created) ?? DateTime.MinValue,
                AuthorId = properties.GetElementValueAsInt(XmlNames.AuthorId) ?? 0,
                Modified = properties.GetElementValueAsDateTime(XmlNames.Modified) ?? DateTime.MinValue,
                EditorId = properties.GetElementValueAsInt(XmlNames.EditorId) ?? 0,
                GUID = properties.GetElementValueAsGuid(XmlNames.GUID) ?? Guid.Empty,
                Folder = folderInformation,
                File = fileInformation,
                FileRef = properties.GetElementAsStringWithNullCheck(XmlNames.FileRef)
            };

            return allInfo;
        }
    }
}
