/*
 * Maps an Atom/OData XML entry that describes a list view into a flat ViewInformation object of
 * strings, flags, a Guid and integers. The nested RestXmlFactory offers two routes. One reads each
 * value from a typed child element of the entry's content/m:properties block. The other parses the
 * XML text held in the ListViewXml property and reads most values from the attributes and children
 * of that view definition. Both routes reject a null argument, return null for an entry flagged by
 * the metadata null attribute, and throw MalformedXmlException when content or properties is
 * missing. XmlNames holds the namespaced names for the first route, and XmlSchemaNames holds the
 * mostly unqualified names for the second.
 */
using System;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Extensions.Parsing;
using Cytefen.Restful.Shenanigans.Information.Metadata;
using JetBrains.Annotations;
using Cytefen.Xml.Tools.ExtensionMethods;

namespace Cytefen.Restful.Shenanigans.Information.View
{
    /// <summary>
    /// Mutable data holder. Every property has a public setter except ToolbarTemplateName, so
    /// instances are filled by the factory's object initializers. Derived types passed as T get the
    /// same members filled.
    /// </summary>
    public class ViewInformation
    {
        /// <summary>
        /// The generic factories create T through the new() constraint, so any derived type used as
        /// T must also offer a public parameterless constructor.
        /// </summary>
        public ViewInformation()
        {
        }

        /// <summary>
        /// Both factory methods read this from the entry's Atom id element, not from the properties
        /// block.
        /// </summary>
        public string       ObjectRestUrl                     { get; set; }

        #region General List Projection
        public string       Aggregations                      { get; set; }
        public string       AggregationsStatus                { get; set; }
        public string       BaseViewId                        { get; set; }
        public string       ContentTypeId                     { get; set; }
        public string       CustomFormatter                   { get; set; }
        /// <summary>
        /// Like the other flags, this falls back to false when the parsing helper yields null for
        /// it.
        /// </summary>
        public bool         DefaultView                       { get; set; }
        public bool         DefaultViewForContentType         { get; set; }
        public bool         EditorModified                    { get; set; }
        public string       Formats                           { get; set; }
        public bool         Hidden                            { get; set; }
        /// <summary>
        /// The first factory fills this from the HtmlSchemaXml property text. The ListViewXml
        /// factory fills it with the parsed view definition serialized again, which is the same
        /// string as ListViewXml, so its whitespace may differ from the server's text.
        /// </summary>
        public string       HtmlSchemaXml                     { get; set; }
        /// <summary>
        /// Guid.Empty when the helper yields no Guid. The ListViewXml factory parses this from the
        /// view's Name attribute rather than from an Id.
        /// </summary>
        public Guid         Id                                { get; set; }
        public string       ImageUrl                          { get; set; }
        public bool         IncludeRootFolder                 { get; set; }
        public string       JSLink                            { get; set; }
        public string       ListViewXml                       { get; set; }
        public string       Method                            { get; set; }
        public bool         MobileDefaultView                 { get; set; }
        public bool         MobileView                        { get; set; }
        public string       ModerationType                    { get; set; }
        public bool         NewDocumentTemplates              { get; set; }
        public bool         OrderedView                       { get; set; }
        /// <summary>
        /// In the ListViewXml factory this is true only when the RowLimit element carries Paged
        /// with the exact text "TRUE". So "True", a missing attribute or a missing RowLimit element
        /// all give false.
        /// </summary>
        public bool         Paged                             { get; set; }
        /// <summary>
        /// The ListViewXml route reads this flag from the attribute named Personal.
        /// </summary>
        public bool         PersonalView                      { get; set; }
        public string       ViewProjectedFields               { get; set; }
        /// <summary>
        /// In the ListViewXml factory this holds the whole Query element markup, tags included, or
        /// null when the view has no Query child.
        /// </summary>
        public string       ViewQuery                         { get; set; }
        public bool         ReadOnlyView                      { get; set; }
        public bool         RequiresClientIntegration         { get; set; }
        /// <summary>
        /// 0 when no integer is available. For example, a view definition containing &lt;RowLimit
        /// Paged="TRUE"&gt;30&lt;/RowLimit&gt; yields 30 here and true for Paged.
        /// </summary>
        public int          RowLimit                          { get; set; }
        /// <summary>
        /// Kept as an int. The ListViewXml factory casts the parsed scope enum to int and passes
        /// ViewEnums.ViewScopeType.Default to the helper as the fallback.
        /// </summary>
        public int          Scope                             { get; set; }
        public string       ServerRelativePath                { get; set; }
        public string       ServerRelativeUrl                 { get; set; }
        public string       StyleId                           { get; set; }
        public bool         TabularView                       { get; set; }
        public bool         Threaded                          { get; set; }
        /// <summary>
        /// The ListViewXml route fills this from the DisplayName attribute.
        /// </summary>
        public string       Title                             { get; set; }
        public string       Toolbar                           { get; set; }
        public string       ToolbarTemplateName               { get; }
        public string       ViewType                          { get; set; }
        public string       ViewData                          { get; set; }
        #endregion

        /// <summary>
        /// Static builders that turn an Atom entry XElement into a ViewInformation or a derived
        /// type. They keep no state, so each call reads only the element passed in plus the static
        /// name tables below.
        /// </summary>
        public static class RestXmlFactory
        {
            #region Public Methods

            /// <summary>
            /// Non-generic shortcut to CreateViewInformationByType for the base type. It returns
            /// null under the same null-marker rule and throws the same exceptions.
            /// </summary>
            [CanBeNull]
            public static ViewInformation CreateViewInformation([NotNull] XElement viewElement)
            {
                return CreateViewInformationByType<ViewInformation>(viewElement);
            }

            /// <summary>
            /// Reads each value from a child element of content/m:properties in the data-services
            /// namespace. Strings come straight from the helper. Bools fall back to false, ints to
            /// 0 and the Guid to Guid.Empty when the helper returns null, so a sparse entry still
            /// yields an object. Only members declared on ViewInformation are assigned; extra
            /// members of T keep their defaults for the caller to set.
            /// </summary>
            [CanBeNull]
            public static T CreateViewInformationByType<T>([NotNull] XElement viewElement) where T : ViewInformation, new()
            {
                // Checked before any XML access, so a null argument surfaces as
                // ArgumentNullException instead of a NullReferenceException deeper in the lookups.
                if (viewElement is null)
                {
                    throw new ArgumentNullException(nameof(viewElement));
                }

                // An entry whose null-marker attribute parses as true stands for no view, so the
                // caller gets null instead of an empty object. Convert.ToBoolean accepts only
                // "true" or "false" in any letter case; any other text, such as "1", throws
                // FormatException here.
                var nullAttribute = viewElement.Attribute(MetadataProvider.XmlNames.NullAttributeName);
                if (nullAttribute != null && Convert.ToBoolean(nullAttribute.Value))
                {
                    return null;
                }

                // Both levels are required. A missing content element, or a content without
                // m:properties, falls through the null-conditional chain to the throw, so later
                // lookups never see a null parent.
                var properties = viewElement.Element(RestXmlFactory.XmlNames.Content)
                                            ?.Element(RestXmlFactory.XmlNames.Properties) ?? throw new MalformedXmlException("ListInformation.RestXmlFactory: Can't find entry.content.properties", viewElement);

                // The initializer runs after T's parameterless constructor, so any value that
                // constructor gave to one of these members is overwritten here.
                return new T
                       {
                           ObjectRestUrl                     = viewElement.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.RestId),
                           Aggregations                      = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.Aggregations),
                           AggregationsStatus                = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.AggregationsStatus),
                           BaseViewId                        = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.BaseViewId),
                           ContentTypeId                     = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.ContentTypeId),
                           CustomFormatter                   = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.CustomFormatter),
                           DefaultView                       = properties.GetElementValueAsBool(RestXmlFactory.XmlNames.DefaultView) ?? default,
                           DefaultViewForContentType         = properties.GetElementValueAsBool(RestXmlFactory.XmlNames.DefaultViewForContentType) ?? default,
                           EditorModified                    = properties.GetElementValueAsBool(RestXmlFactory.XmlNames.EditorModified) ?? default,
                           Formats                           = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.Formats),
                           Hidden                            = properties.GetElementValueAsBool(RestXmlFactory.XmlNames.Hidden) ?? default,
                           HtmlSchemaXml                     = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.HtmlSchemaXml),
                           Id                                = properties.GetElementValueAsGuid(RestXmlFactory.XmlNames.Id) ?? Guid.Empty,
                           ImageUrl                          = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.ImageUrl),
                           IncludeRootFolder                 = properties.GetElementValueAsBool(RestXmlFactory.XmlNames.IncludeRootFolder) ?? default,
                           JSLink                            = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.JSLink),
                           ListViewXml                       = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.ListViewXml),
                           Method                            = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.Method),
                           MobileDefaultView                 = properties.GetElementValueAsBool(RestXmlFactory.XmlNames.MobileDefaultView) ?? default,
                           MobileView                        = properties.GetElementValueAsBool(RestXmlFactory.XmlNames.MobileView) ?? default,
                           ModerationType                    = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.ModerationType),
                           NewDocumentTemplates              = properties.GetElementValueAsBool(RestXmlFactory.XmlNames.NewDocumentTemplates) ?? default,
                           OrderedView                       = properties.GetElementValueAsBool(RestXmlFactory.XmlNames.OrderedView) ?? default,
                           Paged                             = properties.GetElementValueAsBool(RestXmlFactory.XmlNames.Paged) ?? default,
                           PersonalView                      = properties.GetElementValueAsBool(RestXmlFactory.XmlNames.PersonalView) ?? default,
                           ViewProjectedFields               = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.ViewProjectedFields),
                           ViewQuery                         = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.ViewQuery),
                           ReadOnlyView                      = properties.GetElementValueAsBool(RestXmlFactory.XmlNames.ReadOnlyView) ?? default,
                           RequiresClientIntegration         = properties.GetElementValueAsBool(RestXmlFactory.XmlNames.RequiresClientIntegration) ?? default,
                           RowLimit                          = properties.GetElementValueAsInt(RestXmlFactory.XmlNames.RowLimit) ?? 0,
                           Scope                             = properties.GetElementValueAsInt(RestXmlFactory.XmlNames.Scope) ?? 0,
                           ServerRelativePath                = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.ServerRelativePath),
                           ServerRelativeUrl                 = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.ServerRelativeUrl),
                           StyleId                           = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.StyleId),
                           TabularView                       = properties.GetElementValueAsBool(RestXmlFactory.XmlNames.TabularView) ?? default,
                           Threaded                          = properties.GetElementValueAsBool(RestXmlFactory.XmlNames.Threaded) ?? default,
                           Title                             = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.Title),
                           Toolbar                           = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.Toolbar),
                           ViewType                          = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.ViewType),
                           ViewData                          = properties.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.ViewData)
                       };
            }

            /// <summary>
            /// Builds the view from the view definition stored as text in the ListViewXml property,
            /// not from the typed properties. Values come mostly from attributes of the parsed root
            /// element, and a few from its children. Aggregations, AggregationsStatus,
            /// CustomFormatter, EditorModified, Formats, Method, NewDocumentTemplates,
            /// ViewProjectedFields, ReadOnlyView, StyleId, Toolbar, ViewType and ViewData are not
            /// assigned and keep null or false. Null-argument, null-marker and missing-properties
            /// handling match CreateViewInformationByType.
            /// </summary>
            public static T CreateViewInformationByTypeAndListViewXml<T>([NotNull]XElement viewElement) where T : ViewInformation, new()
            {
                if (viewElement == null)
                {
                    throw new ArgumentNullException(nameof(viewElement));
                }

                // Same null-marker rule as the first factory: true returns null, and text
                // Convert.ToBoolean cannot parse throws FormatException.
                var nullAttribute = viewElement.Attribute(MetadataProvider.XmlNames.NullAttributeName);
                if (nullAttribute != null && Convert.ToBoolean(nullAttribute.Value))
                {
                    return null;
                }

                // Content comes from XmlNames and Properties from XmlSchemaNames. Both tables
                // define these two names identically, in the Atom and metadata namespaces, so this
                // lookup finds the same element as the first factory.
                var properties = viewElement.Element(RestXmlFactory.XmlNames.Content)
                                            ?.Element(RestXmlFactory.XmlSchemaNames.Properties) ?? throw new MalformedXmlException("ListInformation.RestXmlFactory: Can't find entry.content.properties", viewElement);

                // The property's Value is the view definition as unescaped text, and
                // XElement.Parse turns it into a tree. A missing ListViewXml element throws
                // MalformedXmlException. Text that is not well-formed XML throws XmlException from
                // Parse. Either way no partial object is returned.
                var listViewXml = XElement.Parse((properties.Element(RestXmlFactory.XmlSchemaNames.ListViewXml) ?? throw new MalformedXmlException("ListInformation.RestXmlFactory: Can't find entry.content.properties.ListViewXml", viewElement)).Value);

                // ObjectRestUrl still comes from the entry's id element. The other values are
                // looked up on the parsed root listViewXml or its RowLimit and Query children,
                // through the unqualified XmlSchemaNames.
                return new T
                       {
                           ObjectRestUrl                     = viewElement.GetElementAsStringWithNullCheck(RestXmlFactory.XmlNames.RestId),
                           BaseViewId                        = listViewXml.GetAttributeValueAsString(RestXmlFactory.XmlSchemaNames.BaseViewId),
                           ContentTypeId                     = listViewXml.GetAttributeValueAsString(RestXmlFactory.XmlSchemaNames.ContentTypeId),
                           DefaultView                       = listViewXml.GetAttributeValueAsBool(RestXmlFactory.XmlSchemaNames.DefaultView) ?? default,
                           DefaultViewForContentType         = listViewXml.GetAttributeValueAsBool(RestXmlFactory.XmlSchemaNames.DefaultViewForContentType) ?? default,
                           Hidden                            = listViewXml.GetAttributeValueAsBool(RestXmlFactory.XmlSchemaNames.Hidden) ?? default,
                           HtmlSchemaXml                     = listViewXml.ToString(),
                           Id                                = listViewXml.GetAttributeValueAsGuid(RestXmlFactory.XmlSchemaNames.Name) ?? Guid.Empty,
                           ImageUrl                          = listViewXml.GetAttributeValueAsString(RestXmlFactory.XmlSchemaNames.ImageUrl),
                           IncludeRootFolder                 = listViewXml.GetAttributeValueAsBool(RestXmlFactory.XmlSchemaNames.IncludeRootFolder) ?? default,
                           JSLink                            = properties.GetAttributeValueAsString(RestXmlFactory.XmlSchemaNames.JSLink),
                           ListViewXml                       = listViewXml.ToString(),
                           MobileDefaultView                 = listViewXml.GetAttributeValueAsBool(RestXmlFactory.XmlSchemaNames.MobileDefaultView) ?? default,
                           MobileView                        = listViewXml.GetAttributeValueAsBool(RestXmlFactory.XmlSchemaNames.MobileView) ?? default,
                           ModerationType                    = listViewXml.GetAttributeValueAsString(RestXmlFactory.XmlSchemaNames.ModerationType),
                           OrderedView                       = listViewXml.GetAttributeValueAsBool(RestXmlFactory.XmlSchemaNames.OrderedView) ?? default,
                           Paged                             = listViewXml.Element(RestXmlFactory.XmlSchemaNames.RowLimit)?.Attribute(RestXmlFactory.XmlSchemaNames.Paged)?.Value == "TRUE",
                           PersonalView                      = listViewXml.GetAttributeValueAsBool(RestXmlFactory.XmlSchemaNames.PersonalView) ?? default,
                           ViewQuery                         = listViewXml.Element(RestXmlFactory.XmlSchemaNames.ViewQuery)?.ToString(),
                           RequiresClientIntegration         = listViewXml.GetAttributeValueAsBool(RestXmlFactory.XmlSchemaNames.RequiresClientIntegration) ?? default,
                           RowLimit                          = listViewXml.GetElementValueAsInt(RestXmlFactory.XmlSchemaNames.RowLimit) ?? 0,
                           Scope                             = (int) listViewXml.GetAttributeValueAsEnum(RestXmlFactory.XmlSchemaNames.Scope, ViewEnums.ViewScopeType.Default),
                           ServerRelativePath                = listViewXml.GetAttributeValueAsString(RestXmlFactory.XmlSchemaNames.ServerRelativePath),
                           ServerRelativeUrl                 = listViewXml.GetAttributeValueAsString(RestXmlFactory.XmlSchemaNames.ServerRelativePath),
                           TabularView                       = listViewXml.GetAttributeValueAsBool(RestXmlFactory.XmlSchemaNames.TabularView) ?? default,
                           Threaded                          = listViewXml.GetAttributeValueAsBool(RestXmlFactory.XmlSchemaNames.Threaded) ?? default,
                           Title                             = listViewXml.GetAttributeValueAsString(RestXmlFactory.XmlSchemaNames.Title)
                       };
            }

            #endregion

            /// <summary>
            /// Fully qualified names for the OData Atom entry. The entry-level id and content are
            /// in the Atom namespace, properties is in the metadata namespace, and each view
            /// property is a child element in the data-services namespace.
            /// CreateViewInformationByType uses all of them; the ListViewXml route uses only RestId
            /// and Content from here.
            /// </summary>
            internal static class XmlNames
            {
                #region Namespaces

                /// <summary>
                /// Atom syndication namespace, where the entry's id and content elements live.
                /// </summary>
                [NotNull]
                public static readonly XNamespace RootNameSpace = XNamespace.Get("http://www.w3.org/2005/Atom");
                /// <summary>
                /// OData metadata namespace, used for the properties container element.
                /// </summary>
                [NotNull]
                public static readonly XNamespace MetadataNameSpace = XNamespace.Get("http://schemas.microsoft.com/ado/2007/08/dataservices/metadata");

                #endregion

                #region Property names

                /// <summary>
                /// The entry's id element, whose text becomes ObjectRestUrl.
                /// </summary>
                [NotNull]
                public static readonly XName RestId = RootNameSpace + "id";
                [NotNull]
                public static readonly XName Content = RootNameSpace + "content";
                /// <summary>
                /// The container whose children hold the individual view properties; its absence
                /// makes both factories throw.
                /// </summary>
                [NotNull]
                public static readonly XName Properties = MetadataNameSpace + "properties";

                #region property namespace

                /// <summary>
                /// OData data-services namespace. Each property name below is a child of
                /// m:properties in this namespace, and a name without the namespace would not
                /// match.
                /// </summary>
                [NotNull]
                public static readonly XNamespace PropertyNameSpace = XNamespace.Get("http://schemas.microsoft.com/ado/2007/08/dataservices");
                [NotNull]
                public static readonly XName Aggregations = PropertyNameSpace + "Aggregations";
                [NotNull]
                public static readonly XName AggregationsStatus = PropertyNameSpace + "AggregationsStatus";
                [NotNull]
                public static readonly XName BaseViewId = PropertyNameSpace + "BaseViewId";
                [NotNull]
                public static readonly XName ContentTypeId = PropertyNameSpace + "ContentTypeId";
                [NotNull]
                public static readonly XName CustomFormatter = PropertyNameSpace + "CustomFormatter";
                [NotNull]
                public static readonly XName DefaultView = PropertyNameSpace + "DefaultView";
                [NotNull]
                public static readonly XName DefaultViewForContentType = PropertyNameSpace + "DefaultViewForContentType";
                [NotNull]
                public static readonly XName EditorModified = PropertyNameSpace + "EditorModified";
                [NotNull]
                public static readonly XName Formats = PropertyNameSpace + "Formats";
                [NotNull]
                public static readonly XName HtmlSchemaXml = PropertyNameSpace + "HtmlSchemaXml";
                [NotNull]
                public static readonly XName IncludeRootFolder = PropertyNameSpace + "IncludeRootFolder";
                [NotNull]
                public static readonly XName JSLink = PropertyNameSpace + "JSLink";
                /// <summary>
                /// The first factory copies this element's text as a plain string; the second
                /// parses the same text as XML.
                /// </summary>
                [NotNull]
                public static readonly XName ListViewXml = PropertyNameSpace + "ListViewXml";
                [NotNull]
                public static readonly XName Method = PropertyNameSpace + "Method";
                [NotNull]
                public static readonly XName MobileDefaultView = PropertyNameSpace + "MobileDefaultView";
                [NotNull]
                public static readonly XName MobileView = PropertyNameSpace + "MobileView";
                [NotNull]
                public static readonly XName ModerationType = PropertyNameSpace + "ModerationType";
                [NotNull]
                public static readonly XName NewDocumentTemplates = PropertyNameSpace + "NewDocumentTemplates";
                [NotNull]
                public static readonly XName OrderedView = PropertyNameSpace + "OrderedView";
                [NotNull]
                public static readonly XName Paged = PropertyNameSpace + "Paged";
                [NotNull]
                public static readonly XName PersonalView = PropertyNameSpace + "PersonalView";
                [NotNull]
                public static readonly XName ViewProjectedFields = PropertyNameSpace + "ViewProjectedFields";
                [NotNull]
                public static readonly XName ViewQuery = PropertyNameSpace + "ViewQuery";
                [NotNull]
                public static readonly XName ReadOnlyView = PropertyNameSpace + "ReadOnlyView";
                [NotNull]
                public static readonly XName RequiresClientIntegration = PropertyNameSpace + "RequiresClientIntegration";
                /// <summary>
                /// Parsed as an int, with 0 as the fallback.
                /// </summary>
                [NotNull]
                public static readonly XName RowLimit = PropertyNameSpace + "RowLimit";
                [NotNull]
                public static readonly XName Scope = PropertyNameSpace + "Scope";
                [NotNull]
                public static readonly XName ServerRelativePath = PropertyNameSpace + "ServerRelativePath";
                [NotNull]
                public static readonly XName ServerRelativeUrl = PropertyNameSpace + "ServerRelativeUrl";
                [NotNull]
                public static readonly XName StyleId = PropertyNameSpace + "StyleId";
                [NotNull]
                public static readonly XName TabularView = PropertyNameSpace + "TabularView";
                [NotNull]
                public static readonly XName Threaded = PropertyNameSpace + "Threaded";
                [NotNull]
                public static readonly XName Toolbar = PropertyNameSpace + "Toolbar";
                [NotNull]
                public static readonly XName ToolbarTemplateName = PropertyNameSpace + "ToolbarTemplateName";
                [NotNull]
                public static readonly XName ViewType = PropertyNameSpace + "ViewType";
                [NotNull]
                public static readonly XName ViewData = PropertyNameSpace + "ViewData";

                #endregion

                #region Duplicate names

                [NotNull]
                public static readonly XName Hidden = PropertyNameSpace + "Hidden";
                /// <summary>
                /// Parsed as a Guid for Id, with Guid.Empty as the fallback.
                /// </summary>
                [NotNull]
                public static readonly XName Id = PropertyNameSpace + "Id";
                [NotNull]
                public static readonly XName ImageUrl = PropertyNameSpace + "ImageUrl";
                [NotNull]
                public static readonly XName Title = PropertyNameSpace + "Title";

                #endregion

                #endregion
            }

            /// <summary>
            /// Names for the ListViewXml route. Apart from the three entry-level names and
            /// ListViewXml, they are unqualified, so they match only attributes and children
            /// without a namespace in the parsed view. Several differ from the property they fill:
            /// BaseViewID, ContentTypeID, Personal, Query, Url, Name and DisplayName.
            /// </summary>
            internal static class XmlSchemaNames
            {
                #region Namespaces

                [NotNull]
                public static readonly XNamespace RootNameSpace = XNamespace.Get("http://www.w3.org/2005/Atom");
                [NotNull]
                public static readonly XNamespace MetadataNameSpace = XNamespace.Get("http://schemas.microsoft.com/ado/2007/08/dataservices/metadata");

                #endregion

                #region Property names

                [NotNull]
                public static readonly XName RestId = RootNameSpace + "id";
                [NotNull]
                public static readonly XName Content = RootNameSpace + "content";
                [NotNull]
                public static readonly XName Properties = MetadataNameSpace + "properties";

                #region property namespace

                /// <summary>
                /// Used here only to qualify ListViewXml, the one property-level name in this table
                /// that is looked up on the m:properties element rather than in the parsed view.
                /// </summary>
                [NotNull]
                public static readonly XNamespace PropertyNameSpace = XNamespace.Get("http://schemas.microsoft.com/ado/2007/08/dataservices");
                [NotNull]
                public static readonly XName Aggregations = XName.Get("Aggregations");
                [NotNull]
                public static readonly XName AggregationsStatus = XName.Get("AggregationsStatus");
                /// <summary>
                /// Upper-case ID. XName matching is case-sensitive, so "BaseViewId" would not find
                /// this attribute.
                /// </summary>
                [NotNull]
                public static readonly XName BaseViewId = XName.Get("BaseViewID");
                /// <summary>
                /// Also spelled with upper-case ID, matching the attribute as the view definition
                /// writes it.
                /// </summary>
                [NotNull]
                public static readonly XName ContentTypeId = XName.Get("ContentTypeID");
                [NotNull]
                public static readonly XName CustomFormatter = XName.Get("CustomFormatter");
                [NotNull]
                public static readonly XName DefaultView = XName.Get("DefaultView");
                [NotNull]
                public static readonly XName DefaultViewForContentType = XName.Get("DefaultViewForContentType");
                [NotNull]
                public static readonly XName EditorModified = XName.Get("EditorModified");
                [NotNull]
                public static readonly XName Formats = XName.Get("Formats");
                [NotNull]
                public static readonly XName HtmlSchemaXml = XName.Get("HtmlSchemaXml");
                [NotNull]
                public static readonly XName IncludeRootFolder = XName.Get("IncludeRootFolder");
                [NotNull]
                public static readonly XName JSLink = XName.Get("JSLink");
                /// <summary>
                /// Qualified, unlike its neighbours, because it names a child of m:properties
                /// rather than part of the parsed view.
                /// </summary>
                [NotNull]
                public static readonly XName ListViewXml = PropertyNameSpace + "ListViewXml";
                [NotNull]
                public static readonly XName Method = XName.Get("Method");
                [NotNull]
                public static readonly XName MobileDefaultView = XName.Get("MobileDefaultView");
                [NotNull]
                public static readonly XName MobileView = XName.Get("MobileView");
                [NotNull]
                public static readonly XName ModerationType = XName.Get("ModerationType");
                [NotNull]
                public static readonly XName NewDocumentTemplates = XName.Get("NewDocumentTemplates");
                [NotNull]
                public static readonly XName OrderedView = XName.Get("OrderedView");
                /// <summary>
                /// Looked up as an attribute of the RowLimit child, not of the view root.
                /// </summary>
                [NotNull]
                public static readonly XName Paged = XName.Get("Paged");
                /// <summary>
                /// The Personal attribute of the view root feeds PersonalView.
                /// </summary>
                [NotNull]
                public static readonly XName PersonalView = XName.Get("Personal");
                [NotNull]
                public static readonly XName ViewProjectedFields = XName.Get("ViewProjectedFields");
                /// <summary>
                /// The Query child element, copied whole into ViewQuery.
                /// </summary>
                [NotNull]
                public static readonly XName ViewQuery = XName.Get("Query");
                [NotNull]
                public static readonly XName OrderBy = XName.Get("OrderBy");
                [NotNull]
                public static readonly XName ReadOnlyView = XName.Get("ReadOnlyView");
                [NotNull]
                public static readonly XName RequiresClientIntegration = XName.Get("RequiresClientIntegration");
                /// <summary>
                /// The RowLimit child element: its text gives RowLimit and its Paged attribute
                /// gives Paged.
                /// </summary>
                [NotNull]
                public static readonly XName RowLimit = XName.Get("RowLimit");
                /// <summary>
                /// The Scope attribute, parsed into the scope enum and then cast to int.
                /// </summary>
                [NotNull]
                public static readonly XName Scope = XName.Get("Scope");
                /// <summary>
                /// The view's Url attribute, read into ServerRelativePath.
                /// </summary>
                [NotNull]
                public static readonly XName ServerRelativePath = XName.Get("Url");
                [NotNull]
                public static readonly XName ServerRelativeUrl = XName.Get("ServerRelativeUrl");
                [NotNull]
                public static readonly XName StyleId = XName.Get("StyleId");
                [NotNull]
                public static readonly XName TabularView = XName.Get("TabularView");
                [NotNull]
                public static readonly XName Threaded = XName.Get("Threaded");
                [NotNull]
                public static readonly XName Toolbar = XName.Get("Toolbar");
                [NotNull]
                public static readonly XName ToolbarTemplateName = XName.Get("ToolbarTemplateName");
                [NotNull]
                public static readonly XName ViewType = XName.Get("ViewType");
                [NotNull]
                public static readonly XName ViewData = XName.Get("ViewData");

                #endregion

                #region Duplicate names

                [NotNull]
                public static readonly XName Hidden = XName.Get("Hidden");
                [NotNull]
                public static readonly XName Id = XName.Get("Id");
                /// <summary>
                /// The view root's Name attribute, parsed as the Guid for Id.
                /// </summary>
                [NotNull]
                public static readonly XName Name = XName.Get("Name");
                [NotNull]
                public static readonly XName ImageUrl = XName.Get("ImageUrl");
                /// <summary>
                /// The DisplayName attribute of the view root fills Title.
                /// </summary>
                [NotNull]
                public static readonly XName Title = XName.Get("DisplayName");

                #endregion

                #endregion
            }
        }
    }
}
