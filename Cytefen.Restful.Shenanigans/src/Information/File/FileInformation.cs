/*
 * Turns one SharePoint REST Atom entry describing a file into either a populated FileInformation
 * or a dictionary of its property values keyed by property name. The nested RestXmlFactory finds
 * the entry/content/m:properties element, reads each file property through the parsing extension
 * helpers and substitutes a fixed default when a helper returns null. Create also computes the
 * object's REST URL from the whole entry and, if present, parses the inline ListItemAllFields
 * entry into an ItemInformationWithMetadata. XmlNames supplies the qualified names both factory
 * methods look up. Every property has a protected or private setter, so outside code reads them
 * but cannot assign them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Extensions.Parsing;
using Cytefen.Restful.Shenanigans.Information.Item;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model.FileSystem;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.File
{
    /// <summary>
    /// Representation of the File Object in SharePoint
    /// </summary>
    public class FileInformation : IRestObject, IFile
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public FileInformation()
        {
        }

        /// <summary>
        /// Because this factory is nested inside FileInformation, it may assign the protected and
        /// private setters of the enclosing class's properties. Both methods accept the same Atom
        /// entry element and need the entry/content/m:properties path. They differ in the shape of
        /// their output and in where ObjectRestUrl comes from.
        /// </summary>
        public static class RestXmlFactory
        {
            /// <summary>
            /// Gets the property collection from the entryElement parameter, then pluck the set of properties from the .properties element
            /// </summary>
            /// <param name="entryElement"></param>
            /// <returns></returns>
            public static Dictionary<string, object> CreatePropertyCollection(XElement entryElement)
            {
                // A null argument fails with ArgumentNullException before any XML is navigated.
                if (entryElement == null)
                {
                    throw new ArgumentNullException(nameof(entryElement));
                }

                // The null-conditional stops at a missing content element, so a missing content
                // element and a missing m:properties element both leave null and reach the same
                // exception below.
                var propertyElement = entryElement.Element(XmlNames.Content)
                    ?.Element(XmlNames.Properties);
                if (propertyElement == null)
                {
                    // The entry element is passed along with the message so the caller can inspect
                    // the XML that could not be read.
                    throw new MalformedXmlException("ItemInformation.RestXmlFactory: Can't find entry.content.properties",
                        entryElement);
                }

                // Keys come from nameof, so they match the property names below and follow any
                // rename. The initializer adds each key once, and a repeated key would throw
                // ArgumentException. Values are boxed as object and use the same fallbacks as
                // Create. ObjectRestUrl here is the text of an Atom-namespaced id child of
                // m:properties, not the URL that Create computes, and no ListItemAllFields entry
                // is added.
                var properties = new Dictionary<string, object>
                {
                    {
                        nameof(ObjectRestUrl),
                        propertyElement.GetElementAsStringWithNullCheck(XmlNames.RestId)
                    },
                    {
                        nameof(CheckInComment),
                        propertyElement.GetElementAsStringWithNullCheck(XmlNames.CheckInComment)
                    },
                    {nameof(CheckOutType), propertyElement.GetElementValueAsInt(XmlNames.CheckOutType).GetValueOrDefault(2)},
                    {nameof(ContentTag), propertyElement.GetElementAsStringWithNullCheck(XmlNames.ContentTag)},
                    {
                        nameof(CustomizedPageStatus),
                        propertyElement.GetElementValueAsInt(XmlNames.CustomizedPageStatus).GetValueOrDefault()
                    },
                    {nameof(ETag), propertyElement.GetElementAsStringWithNullCheck(XmlNames.ETag)},
                    {nameof(Exists), propertyElement.GetElementValueAsBool(XmlNames.Exists).GetValueOrDefault()},
                    {
                        nameof(IrmEnabled),
                        propertyElement.GetElementValueAsBool(XmlNames.IrmEnabled).GetValueOrDefault()
                    },
                    {nameof(Length), propertyElement.GetElementValueAsLong(XmlNames.Length).GetValueOrDefault()},
                    {nameof(Level), propertyElement.GetElementValueAsByte(XmlNames.Level).GetValueOrDefault()},
                    {nameof(LinkingUri), propertyElement.GetElementAsStringWithNullCheck(XmlNames.LinkingUri)},
                    {nameof(LinkingUrl), propertyElement.GetElementAsStringWithNullCheck(XmlNames.LinkingUrl)},
                    {
                        nameof(MajorVersion),
                        propertyElement.GetElementValueAsInt(XmlNames.MajorVersion).GetValueOrDefault()
                    },
                    {
                        nameof(MinorVersion),
                        propertyElement.GetElementValueAsInt(XmlNames.MinorVersion).GetValueOrDefault()
                    },
                    {nameof(Name), propertyElement.GetElementAsStringWithNullCheck(XmlNames.Name)},
                    {
                        nameof(ServerRelativeUrl),
                        propertyElement.GetElementAsStringWithNullCheck(XmlNames.ServerRelativeUrl)
                    },
                    {
                        nameof(TimeCreated),
                        propertyElement.GetElementValueAsDateTime(XmlNames.TimeCreated) ?? DateTime.MinValue
                    },
                    {
                        nameof(TimeLastModified),
                        propertyElement.GetElementValueAsDateTime(XmlNames.TimeLastModified) ?? DateTime.MinValue
                    },
                    {nameof(Title), propertyElement.GetElementAsStringWithNullCheck(XmlNames.Title)},
                    {nameof(UIVersion), propertyElement.GetElementValueAsInt(XmlNames.UIVersion).GetValueOrDefault()},
                    {nameof(UIVersionLabel), propertyElement.GetElementAsStringWithNullCheck(XmlNames.UIVersionLabel)},
                    {
                        nameof(UniqueId),
                        propertyElement.GetElementValueAsGuid(XmlNames.UniqueId) ?? Guid.Empty
                    }
                };
                    // A new dictionary is built on every call, and the factory keeps no reference
                    // to it.
                    return properties;
            }

            /// <summary>
            /// The NotNull contract holds because every path either throws or returns the newly
            /// constructed instance.
            /// </summary>
            [NotNull]
            public static FileInformation Create([NotNull] XElement entryElement)
            {
                // The guard and the properties lookup repeat those in CreatePropertyCollection,
                // because neither method calls the other.
                if (entryElement == null)
                {
                    throw new ArgumentNullException(nameof(entryElement));
                }

                // A missing content element and a missing m:properties element both produce null
                // here and reach the same MalformedXmlException.
                var propertyElement = entryElement.Element(XmlNames.Content)
                    ?.Element(XmlNames.Properties);
                if (propertyElement == null)
                {
                    throw new MalformedXmlException("ItemInformation.RestXmlFactory: Can't find entry.content.properties",
                        entryElement);
                }

                // Unlike in CreatePropertyCollection, the REST URL is derived from the whole entry
                // element by RestfulUrlTools rather than read from m:properties.
                var objectRestUrl = RestfulUrlTools.DetermineListItemRestUrlFromEntryElement(entryElement);

                // Wherever a typed helper returns null, the property falls back to a default.
                // Numbers become 0, flags become false, dates become DateTime.MinValue and
                // UniqueId becomes Guid.Empty. CheckOutType is the one exception and falls back to
                // 2. For example, an entry with no CheckOutType element gives 2, while an element
                // that parses to 0 keeps 0. So after parsing, a zero date or an empty Guid can't
                // be told apart from a missing value.
                var fileInformation = new FileInformation
                {
                    ObjectRestUrl = objectRestUrl,
                    CheckInComment = propertyElement.GetElementAsStringWithNullCheck(XmlNames.CheckInComment),
                    CheckOutType = propertyElement.GetElementValueAsInt(XmlNames.CheckOutType).GetValueOrDefault(2),
                    ContentTag = propertyElement.GetElementAsStringWithNullCheck(XmlNames.ContentTag),
                    CustomizedPageStatus = propertyElement.GetElementValueAsInt(XmlNames.CustomizedPageStatus).GetValueOrDefault(),
                    ETag = propertyElement.GetElementAsStringWithNullCheck(XmlNames.ETag),
                    Exists = propertyElement.GetElementValueAsBool(XmlNames.Exists).GetValueOrDefault(),
                    IrmEnabled = propertyElement.GetElementValueAsBool(XmlNames.IrmEnabled).GetValueOrDefault(),
                    Length = propertyElement.GetElementValueAsLong(XmlNames.Length).GetValueOrDefault(),
                    Level = propertyElement.GetElementValueAsByte(XmlNames.Level).GetValueOrDefault(),
                    LinkingUri = propertyElement.GetElementAsStringWithNullCheck(XmlNames.LinkingUri),
                    LinkingUrl = propertyElement.GetElementAsStringWithNullCheck(XmlNames.LinkingUrl),
                    MajorVersion = propertyElement.GetElementValueAsInt(XmlNames.MajorVersion).GetValueOrDefault(),
                    MinorVersion = propertyElement.GetElementValueAsInt(XmlNames.MinorVersion).GetValueOrDefault(),
                    Name = propertyElement.GetElementAsStringWithNullCheck(XmlNames.Name),
                    ServerRelativeUrl = propertyElement.GetElementAsStringWithNullCheck(XmlNames.ServerRelativeUrl),
                    TimeCreated = propertyElement.GetElementValueAsDateTime(XmlNames.TimeCreated) ?? DateTime.MinValue,
                    TimeLastModified = propertyElement.GetElementValueAsDateTime(XmlNames.TimeLastModified) ?? DateTime.MinValue,
                    Title = propertyElement.GetElementAsStringWithNullCheck(XmlNames.Title),
                    UIVersion = propertyElement.GetElementValueAsInt(XmlNames.UIVersion).GetValueOrDefault(),
                    UIVersionLabel = propertyElement.GetElementAsStringWithNullCheck(XmlNames.UIVersionLabel),
                    UniqueId = propertyElement.GetElementValueAsGuid(XmlNames.UniqueId) ?? Guid.Empty
                };

                // Only direct Atom link children of the entry are searched. The first link whose
                // title attribute equals "ListItemAllFields" under ordinal, case-sensitive string
                // equality is chosen. From that link the code descends into m:inline and then into
                // the inner Atom entry. If the link, the inline element or the inner entry is
                // missing, the result is null.
                var listItemAllFieldsInlineEntry = entryElement.Elements(XmlNames.Link)
                    .FirstOrDefault(lnk => lnk.GetAttributeValueAsString("title") == "ListItemAllFields")
                    ?.Element(XmlNames.Inline)
                    ?.Element(XmlNames.Entry);

                // With no inline entry, ListItemAllFields stays null, so callers must check it
                // before use.
                if (listItemAllFieldsInlineEntry != null)
                {
                    // The nested entry is parsed by the item factory. Any exception it throws
                    // propagates out of Create, and no FileInformation is returned.
                    fileInformation.ListItemAllFields =
                        ItemInformationWithMetadata.RestXmlFactory.Create(listItemAllFieldsInlineEntry);
                }

                // The returned object has every IFile property assigned and ListItemAllFields set
                // only when the inline entry was found.
                return fileInformation;
            }

            /// <summary>
            /// Holds the qualified names shared by both factory methods. Atom names cover the entry
            /// structure, the metadata namespace covers properties and inline, and the
            /// data-services namespace covers every file property element. Editing a namespace or a
            /// local name changes what both methods can find.
            /// </summary>
            public static class XmlNames
            {
                /// <summary>
                /// This is the Atom namespace, which covers the entry, id, content and link
                /// elements.
                /// </summary>
                [NotNull]
                public static readonly XNamespace RootNameSpace = (XNamespace) "http://www.w3.org/2005/Atom";

                /// <summary>
                /// The metadata namespace qualifies only Properties and Inline.
                /// </summary>
                [NotNull]
                public static readonly XNamespace MetadataNameSpace =
                    (XNamespace) "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

                /// <summary>
                /// Every file property name from CheckInComment onward uses this namespace, so a
                /// property element in any other namespace is not found.
                /// </summary>
                [NotNull]
                public static readonly XNamespace PropertyNameSpace =
                    (XNamespace) "http://schemas.microsoft.com/ado/2007/08/dataservices";

                /// <summary>
                /// Used to find the inline entry beneath a ListItemAllFields link.
                /// </summary>
                [NotNull]
                public static readonly XName Entry = RootNameSpace + "entry";

                /// <summary>
                /// CreatePropertyCollection looks this name up inside m:properties rather than
                /// directly on the entry.
                /// </summary>
                [NotNull]
                public static readonly XName RestId = RootNameSpace + "id";

                /// <summary>
                /// The first step of the entry/content/m:properties path that both methods need.
                /// </summary>
                [NotNull]
                public static readonly XName Content = RootNameSpace + "content";

                /// <summary>
                /// Candidate elements whose title attribute is compared against ListItemAllFields.
                /// </summary>
                [NotNull]
                public static readonly XName Link = RootNameSpace + "link";

                /// <summary>
                /// If this element is missing from content, both factory methods throw
                /// MalformedXmlException.
                /// </summary>
                [NotNull]
                public static readonly XName Properties = MetadataNameSpace + "properties";

                /// <summary>
                /// The container between a link and its expanded entry.
                /// </summary>
                [NotNull]
                public static readonly XName Inline = MetadataNameSpace + "inline";

                [NotNull]
                public static readonly XName CheckInComment = PropertyNameSpace + "CheckInComment";

                /// <summary>
                /// When the value parsed from this element is null, it falls back to 2, not 0.
                /// </summary>
                [NotNull]
                public static readonly XName CheckOutType = PropertyNameSpace + "CheckOutType";

                [NotNull]
                public static readonly XName ContentTag = PropertyNameSpace + "ContentTag";

                [NotNull]
                public static readonly XName CustomizedPageStatus = PropertyNameSpace + "CustomizedPageStatus";

                [NotNull]
                public static readonly XName ETag = PropertyNameSpace + "ETag";

                [NotNull]
                public static readonly XName Exists = PropertyNameSpace + "Exists";

                [NotNull]
                public static readonly XName IrmEnabled = PropertyNameSpace + "IrmEnabled";

                /// <summary>
                /// This value is read through the long helper, so sizes above the int range
                /// survive.
                /// </summary>
                [NotNull]
                public static readonly XName Length = PropertyNameSpace + "Length";

                /// <summary>
                /// This value is read as a byte, and a null result becomes 0.
                /// </summary>
                [NotNull]
                public static readonly XName Level = PropertyNameSpace + "Level";

                [NotNull]
                public static readonly XName LinkingUri = PropertyNameSpace + "LinkingUri";

                [NotNull]
                public static readonly XName LinkingUrl = PropertyNameSpace + "LinkingUrl";

                [NotNull]
                public static readonly XName MajorVersion = PropertyNameSpace + "MajorVersion";

                [NotNull]
                public static readonly XName MinorVersion = PropertyNameSpace + "MinorVersion";

                [NotNull]
                public static readonly XName Name = PropertyNameSpace + "Name";

                [NotNull]
                public static readonly XName ServerRelativeUrl = PropertyNameSpace + "ServerRelativeUrl";

                /// <summary>
                /// When this value is null it becomes DateTime.MinValue, and TimeLastModified below
                /// works the same way.
                /// </summary>
                [NotNull]
                public static readonly XName TimeCreated = PropertyNameSpace + "TimeCreated";

                [NotNull]
                public static readonly XName TimeLastModified = PropertyNameSpace + "TimeLastModified";

                [NotNull]
                public static readonly XName Title = PropertyNameSpace + "Title";

                [NotNull]
                public static readonly XName UIVersion = PropertyNameSpace + "UIVersion";

                [NotNull]
                public static readonly XName UIVersionLabel = PropertyNameSpace + "UIVersionLabel";

                /// <summary>
                /// This value is read as a Guid, and a null result becomes Guid.Empty.
                /// </summary>
                [NotNull]
                public static readonly XName UniqueId = PropertyNameSpace + "UniqueId";
            }
        }

		#region IFile implementation

        /// <summary>
        /// The HTTP URL of the file in REST interface format
        /// </summary>
        public string ObjectRestUrl { get; protected set; }

        /// <summary>
        ///     Comment provided when checking in a checked out file.
        /// </summary>
        public string CheckInComment { get; protected set; }

        /// <remarks>Values: 0,1,2</remarks>
        /// <summary>
        ///     Specifies the type of checkout associated with the file.
        /// </summary>
        public int CheckOutType { get; protected set; }

        /// <summary>
        ///     The file tag value which is used to track the file across renames and revisions.
        /// </summary>
        public string ContentTag { get; protected set; }

        /// <remarks>
        ///     Values: 0, 1, 2
        /// </remarks>
        /// <summary>
        ///     Specifies whether the file is currently customized for the current site.
        /// </summary>
        public int CustomizedPageStatus { get; protected set; }

        /// <summary>
        ///     The entity tag (ETag) for the file
        /// </summary>
        public string ETag { get; protected set; }

        /// <summary>
        ///     Specifies whether the file exists.
        /// </summary>
        public bool Exists { get; protected set; }

        /// <summary>
        ///     Specifies whether Information Rights Management (IRM) is enabled on the file.
        /// </summary>
        public bool IrmEnabled { get; protected set; }

        /// <summary>
        ///     The size of the file, in bytes.
        /// </summary>
        public long Length { get; protected set; }

        /// <summary>
        ///     Specifies the publishing level
        /// </summary>
        public byte Level { get; protected set; }

        /// <summary>
        ///     The LinkingUri of the file.
        /// </summary>
        public string LinkingUri { get; protected set; }

        /// <summary>
        ///     The LinkingUrl of the file
        /// </summary>
        public string LinkingUrl { get; protected set; }

        /// <summary>
        ///     The major version of the file.
        /// </summary>
        public int MajorVersion { get; protected set; }

        /// <summary>
        ///     The minor version of the file.
        /// </summary>
        public int MinorVersion { get; protected set; }

        /// <summary>
        ///     The name of the file.
        ///     <see href="https://msdn.microsoft.com/en-us/library/office/microsoft.sharepoint.client.file.name(v=office.15).aspx" />
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        ///     The server-relative URL of the file.
        /// </summary>
        public string ServerRelativeUrl { get; protected set; }

        /// <summary>
        ///     Specifies when the file was created.
        /// </summary>
        public DateTime TimeCreated { get; protected set; }

        /// <summary>
        ///     Specifies when the file was last modified.
        /// </summary>
        public DateTime TimeLastModified { get; protected set; }

        /// <summary>
        ///     The file's display name.
        ///     <see href="https://msdn.microsoft.com/en-us/library/office/microsoft.sharepoint.client.file.title(v=office.15).aspx" />
        /// </summary>
        public string Title { get; protected set; }

        /// <summary>
        ///     The UI version of the file.
        /// </summary>
        public int UIVersion { get; protected set; }

        /// <summary>
        ///     The UI version label of the file.
        ///     <see href="https://msdn.microsoft.com/en-us/library/office/microsoft.sharepoint.client.file.uiversionlabel(v=office.15).aspx" />
        /// </summary>
        public string UIVersionLabel { get; protected set; }

        /// <summary>
        ///     The unique ID for the file.
        ///     <see href="https://msdn.microsoft.com/en-us/library/office/microsoft.sharepoint.client.file.uniqueid(v=office.15).aspx" />
        /// </summary>
        public Guid UniqueId { get; protected set; }
        #endregion

        /// <summary>
        /// List Item Server Object for the SharePoint File Object
        /// </summary>
        public ItemInformationWithMetadata ListItemAllFields { get; private set; }
    }
}
