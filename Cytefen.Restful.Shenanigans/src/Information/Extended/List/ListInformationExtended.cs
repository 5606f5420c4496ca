/*
 * Builds an extended list description from a list entry in an Atom feed, adding the list's fields,
 * views and content types. The base factory creates the typed instance first. Each collection is
 * then read from an expanded child feed, found through the link whose title attribute names it and
 * then its m:inline/feed element. The field list is built first because it is handed to both the
 * view and content type builders. A collection whose link is missing or not expanded stays null.
 */
using Cytefen.Restful.Shenanigans.Information.Field;
using Cytefen.Restful.Shenanigans.Information.ContentType;
using Cytefen.Restful.Shenanigans.Information.List;
using Cytefen.Restful.Shenanigans.Information.View;

using JetBrains.Annotations;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Cytefen.Restful.Shenanigans.Information.Extended.List
{
    public class ListInformationExtended : ListInformation
    {
        /// <summary>
        /// Null when the list entry has no expanded Views link.
        /// </summary>
        private List<ViewInformationExtended> _views;

        /// <summary>
        /// Null when the list entry has no expanded Fields link. In that case the view and content
        /// type builders also receive null.
        /// </summary>
        private List<FieldInformation> _fields;

        /// <summary>
        /// Null when the list entry has no expanded ContentTypes link.
        /// </summary>
        private List<ContentTypeInformationExtended> _contentTypes;

        [PublicAPI, NotNull]
        public IReadOnlyList<ViewInformationExtended> Views => _views;

        [PublicAPI, NotNull]
        public IReadOnlyList<FieldInformation> Fields => _fields;

        [PublicAPI, NotNull]
        public IReadOnlyList<ContentTypeInformationExtended> ContentTypes => _contentTypes;

        public ListInformationExtended() : base()
        {
        }

        public static class RestXmlFactoryExtended
        {
            #region XML Element/Attribute Names

            // ReSharper disable once InconsistentNaming
            internal static class XmlNames
            {
                /// <summary>
                /// The Atom namespace, used for the feed, entry, link and content elements.
                /// </summary>
                [NotNull] public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";
                /// <summary>
                /// The data services metadata namespace, which holds only the inline element used
                /// here.
                /// </summary>
                [NotNull] public static readonly XNamespace MetadataNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
                [NotNull] public static readonly XName Link = RootNameSpace + "link";
                /// <summary>
                /// No namespace is applied, so this matches the unqualified title attribute on each
                /// link.
                /// </summary>
                [NotNull] public static readonly XName LinkTitle = "title";
                [NotNull] public static readonly XName Inline = MetadataNameSpace + "inline";
                [NotNull] public static readonly XName Entry = RootNameSpace + "entry";
                [NotNull] public static readonly XName Feed = RootNameSpace + "feed";
                [NotNull] public static readonly XName Content = RootNameSpace + "content";
            }

            #endregion

            [CanBeNull]
            public static ListInformationExtended CreateListInformation([NotNull] XElement listElement)
            {
                if (listElement == null) { throw new ArgumentNullException(nameof(listElement)); }
                // The base factory creates the object as ListInformationExtended, so the private
                // collections below can be assigned on the same instance.
                var list = ListInformation.RestXmlFactory.CreateListInformationByType<ListInformationExtended>(listElement);
                // When the base factory gives null, the collections are not parsed at all.
                if (list == null) { return null; }
                // Must run before the next two lines, since both read list._fields.
                list._fields = CreateFieldList(listElement);
                list._views = CreateViewList(listElement, list._fields);
                list._contentTypes = CreateContentTypeList(listElement, list._fields);
                return list;
            }

            private static List<FieldInformation> CreateFieldList(XElement listElement)
            {
                // Takes the first link whose title is exactly "Fields", compared case-sensitively.
                // Links without a title attribute give null and are skipped.
                var fieldsLink = listElement
                        .Elements(XmlNames.Link)
                        .FirstOrDefault(l => l.Attribute(XmlNames.LinkTitle)?.Value == "Fields");
                var fieldsFeed = fieldsLink?.Element(XmlNames.Inline)?.Element(XmlNames.Feed);
                // Null when there is no such link or when the link was not expanded with an inline
                // feed.
                if (fieldsFeed == null) { return null; }
                return fieldsFeed
                        .Elements(XmlNames.Entry)
                        // ReSharper disable once HeapView.DelegateAllocation
                        .Select(FieldInformation.RestXmlFactory.CreateFieldInformationByEntrySchemaElement)
                        .ToList()
                    ;
            }

            private static List<ViewInformationExtended> CreateViewList(XElement listElement, List<FieldInformation> fields)
            {
                var viewsLink = listElement
                        .Elements(XmlNames.Link)
                        .FirstOrDefault(l => l.Attribute(XmlNames.LinkTitle)?.Value == "Views");
                var viewsFeed = viewsLink?.Element(XmlNames.Inline)?.Element(XmlNames.Feed);
                if (viewsFeed == null) { return null; }
                return viewsFeed
                        .Elements(XmlNames.Entry)
                        // ReSharper disable once HeapView.DelegateAllocation
                        .Select(e => CreateViewInformation(e, fields))
                        .ToList()
                    ;
            }

            /// <summary>
            /// The base factory builds the view from its entry. The extended factory then reads the
            /// view's own XML and resolves its fields and query against the list's fields.
            /// </summary>
            private static ViewInformationExtended CreateViewInformation(XElement viewElement, List<FieldInformation> fields)
            {
                var view = ViewInformation.RestXmlFactory.CreateViewInformationByTypeAndListViewXml<ViewInformationExtended>(viewElement);
                ViewInformationExtended.RestXmlFactoryExtended.ExtractFieldsAndQueryByViewXmlSchema(view, fields);
                return view;
            }

            private static List<ContentTypeInformationExtended> CreateContentTypeList(XElement listElement, List<FieldInformation> fields)
            {
                var contentTypesLink = listElement
                        .Elements(XmlNames.Link)
                        .FirstOrDefault(l => l.Attribute(XmlNames.LinkTitle)?.Value == "ContentTypes");
                var contentTypesFeed = contentTypesLink?.Element(XmlNames.Inline)?.Element(XmlNames.Feed);
                if (contentTypesFeed == null) { return null; }
                return contentTypesFeed
                        .Elements(XmlNames.Entry)
                        // ReSharper disable once HeapView.DelegateAllocation
                        .Select(e => CreateContentTypeInformation(e, fields))
                        .ToList()
                    ;
            }

            /// <summary>
            /// The base factory builds the content type from its entry, including SchemaXml. Its
            /// fields are then parsed from that schema, not matched against the list's field
            /// entries.
            /// </summary>
            private static ContentTypeInformationExtended CreateContentTypeInformation(XElement viewElement, List<FieldInformation> fields)
            {
                var contentType = ContentTypeInformation.RestXmlFactory.CreateContentTypeInformationByTypeAndSchemaXml<ContentTypeInformationExtended>(viewElement);
                ContentTypeInformationExtended.RestXmlFactoryExtended.ExtractFieldsByContentTypeXmlSchema(contentType, fields);
                return contentType;
            }
        }
    }
}
