/*
 * Builds Attachment objects from an Atom/OData XML REST response. CreateAttachmentCollection hands
 * each entry child of a collection element to CreateAttachmentInformation. That method reads the
 * entry's content/properties block and fills an Attachment through an object initializer. The
 * nested RestXmlFactory can reach the private setters, so it is the only shown way these
 * properties get values. XmlNames supplies the namespace-qualified names every lookup depends on.
 * Because the collection is built from the per-entry method, one malformed entry makes the whole
 * collection call throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.Metadata.Parsers;
using Cytefen.Restful.Shenanigans.Tools;
using Cytefen.SharePoint.Abstractions.Model.Attachments;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Attachment
{
    [PublicAPI]
    public class Attachment : IRestObject, IAttachment
    {
        /// <summary>
        /// Derived from the entry element itself by RestfulUrlTools, not from the properties block.
        /// </summary>
        public string ObjectRestUrl { get; private set; }
        /// <summary>
        /// Required: the factory throws MalformedXmlException when parsing the FileName element
        /// yields null.
        /// </summary>
        public string FileName { get; private set; }
        /// <summary>
        /// Null when the FileNameAsPath element is absent; the factory checks presence before
        /// calling ResourcePathParser.
        /// </summary>
        public string FileNameAsPath { get; private set; }
        public string ServerRelativePath { get; private set; }
        /// <summary>
        /// Unlike the two path properties, this is parsed without a presence check, so whatever
        /// StringParser returns for a missing element ends up here.
        /// </summary>
        public string ServerRelativeUrl { get; private set; }

        #region Public Constructors

        /// <summary>
        /// Leaves every property null; the factory's object initializer is what fills them.
        /// </summary>
        public Attachment()
        {

        }

        #endregion Public Constructors

        /// <summary>
        /// Nested inside Attachment so its object initializers can assign the private setters.
        /// </summary>
        public static class RestXmlFactory
        {
            /// <summary>
            /// Use this if you have a query on a Attachments object, which has multiple Attachment object
            /// </summary>
            [NotNull, ItemNotNull]
            public static IReadOnlyList<Attachment> CreateAttachmentCollection(XElement attachmentCollectionElement)
            {
                if (attachmentCollectionElement == null)
                    throw new ArgumentNullException(nameof(attachmentCollectionElement));

                // Only direct entry children in the Atom namespace are read, and other children
                // are ignored, so a collection with no entries gives an empty list. ToList runs
                // the per-entry parsing right here, so malformed-entry exceptions surface from
                // this call rather than on later enumeration.
                return attachmentCollectionElement.Elements(XmlNames.Entry).Select(CreateAttachmentInformation).ToList();
            }

            /// <summary>
            /// Create an Attachment object from an existing rest-response-XElement
            /// </summary>
            [NotNull]
            public static Attachment CreateAttachmentInformation(XElement attachmentEntryElement)
            {
                if (attachmentEntryElement == null)
                    throw new ArgumentNullException(nameof(attachmentEntryElement));

                // The null-conditional chain lets a missing content element and a missing
                // properties element both end in the single MalformedXmlException below.
                var propertiesElement = attachmentEntryElement
                                           .Element(XmlNames.Content)?
                                           .Element(XmlNames.Properties);

                if (propertiesElement == null)
                    throw new MalformedXmlException("Attachment.RestXmlFactory: Can't find entry.content.properties", attachmentEntryElement);

                string objectRestUrl = RestfulUrlTools.DetermineListItemRestUrlFromEntryElement(attachmentEntryElement);

                // The two path elements are fetched first so that ResourcePathParser is only
                // called with an element that exists; a missing one gives null instead.
                var fileNameAsPathElement = propertiesElement.Element(XmlNames.FileNameAsPath);
                var serverRelativePathElement = propertiesElement.Element(XmlNames.ServerRelativePath);

                return new Attachment
                {
                    ObjectRestUrl = objectRestUrl,
                    FileName = StringParser.Instance.Parse(propertiesElement.Element(XmlNames.FileName)) ?? throw new MalformedXmlException($"Attachment Properties-element does not container FileName", propertiesElement),
                    FileNameAsPath = fileNameAsPathElement != null ? ResourcePathParser.Instance.Parse(fileNameAsPathElement) : null,
                    ServerRelativeUrl = StringParser.Instance.Parse(propertiesElement.Element(XmlNames.ServerRelativeUrl)),
                    ServerRelativePath = serverRelativePathElement != null ? ResourcePathParser.Instance.Parse(serverRelativePathElement) : null,
                };
            }

            /// <summary>
            /// Each XName pairs a namespace with a local name, and a lookup matches only when both
            /// agree. Entry and content are Atom names, properties is a metadata name, and the
            /// individual fields are data-service names; an element in any other namespace is not
            /// found.
            /// </summary>
            internal static class XmlNames
            {
                [NotNull]
                public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";

                [NotNull]
                public static readonly XNamespace MetadataNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

                [NotNull]
                public static readonly XNamespace PropertyNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices";

                #region Root

                [NotNull]
                public static readonly XName Entry = RootNameSpace + "entry";

                [NotNull]
                public static readonly XName RestId = RootNameSpace + "id";

                [NotNull]
                public static readonly XName Content = RootNameSpace + "content";

                #endregion Root
                #region Metadata

                [NotNull]
                public static readonly XName Properties = MetadataNameSpace + "properties";

                #endregion Metadata
                #region Properties

                [NotNull]
                public static readonly XName FileName = PropertyNameSpace + "FileName";

                [NotNull]
                public static readonly XName FileNameAsPath = PropertyNameSpace + "FileNameAsPath";

                [NotNull]
                public static readonly XName ServerRelativePath = PropertyNameSpace + "ServerRelativePath";

                [NotNull]
                public static readonly XName ServerRelativeUrl = PropertyNameSpace + "ServerRelativeUrl";

                #endregion Properties
            }
        }
    }
}
