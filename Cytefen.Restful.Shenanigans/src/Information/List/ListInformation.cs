/*
 * Turns one Atom/OData XML entry describing a SharePoint list into a ListInformation object, or a
 * feed of such entries into a list of them. The nested factory first checks the entry's null
 * marker and returns null when it is set. It then parses an expanded RootFolder entry, if there is
 * one, through FolderInformation's factory, finds the content/properties block, and fills every
 * property in one object initializer. Missing values fall back to fixed defaults rather than
 * failing; only a missing properties block throws. All element and namespace names come from the
 * nested XmlNames class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CommunityToolkit.Diagnostics;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Extensions.Parsing;
using Cytefen.Restful.Shenanigans.Information.Folder;
using Cytefen.Restful.Shenanigans.Information.Metadata;
using Cytefen.SharePoint.Abstractions.Model;
using Cytefen.SharePoint.Abstractions.Model.FileSystem;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.List
{
    /// <summary>
    /// A mutable bag of list settings whose members all have public setters; RestXmlFactory fills
    /// them in one pass, and nothing here keeps the values consistent with each other after
    /// construction.
    /// </summary>
    public class ListInformation : ISharePointList
    {
        /// <summary>
        /// Filled from the Atom id element of the entry itself, not from the properties block like
        /// the settings below.
        /// </summary>
        public string ObjectRestUrl { get; set; }
        public bool AllowContentTypes { get; set; }
        public int BaseTemplate { get; set; }
        public int BaseType { get; set; }
        public bool ContentTypesEnabled { get; set; }
        public bool CrawlNonDefaultViews { get; set; }
        /// <summary>
        /// Holds DateTime.MinValue rather than a null when the parsing helper returns null, so
        /// callers cannot tell a missing date from a real minimum; the three LastItem dates below
        /// work the same way.
        /// </summary>
        public DateTime Created { get; set; }
        /// <summary>
        /// Read from a StringValue child nested inside the CurrentChangeToken element, not from the
        /// element's own text.
        /// </summary>
        public string CurrentChangeToken { get; set; }
        /// <summary>
        /// Guid.Empty marks a missing or unparsed value, as it does for Id and TemplateFeatureId.
        /// </summary>
        public Guid DefaultContentApprovalWorkflowId { get; set; }
        public bool DefaultItemOpenUseListSetting { get; set; }
        public string Description { get; set; }
        public string Direction { get; set; }
        public bool DisableGridEditing { get; set; }
        public string DocumentTemplateUrl { get; set; }
        public int DraftVersionVisibility { get; set; }
        public bool EnableAttachments { get; set; }
        public bool EnableFolderCreation { get; set; }
        public bool EnableMinorVersions { get; set; }
        public bool EnableModeration { get; set; }
        public bool EnableRequestSignOff { get; set; }
        public bool EnableVersioning { get; set; }
        public string EntityTypeName { get; set; }
        public bool ExemptFromBlockDownloadOfNonViewableFiles { get; set; }
        public bool FileSavePostProcessingEnabled { get; set; }
        public bool ForceCheckout { get; set; }
        public bool HasExternalDataSource { get; set; }
        public bool Hidden { get; set; }
        /// <summary>
        /// Guid.Empty when the Id element is absent or the helper returns null, so check for that
        /// before using it as a lookup key.
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Taken from a DecodedUrl child of the ImagePath element; stays null when ImagePath itself
        /// is absent.
        /// </summary>
        public string ImagePath { get; set; }
        public string ImageUrl { get; set; }
        public bool IrmEnabled { get; set; }
        public bool IrmExpire { get; set; }
        public bool IrmReject { get; set; }
        public bool IsApplicationList { get; set; }
        public bool IsCatalog { get; set; }
        public bool IsPrivate { get; set; }
        public int ItemCount { get; set; }
        public DateTime LastItemDeletedDate { get; set; }
        public DateTime LastItemModifiedDate { get; set; }
        public DateTime LastItemUserModifiedDate { get; set; }
        public int ListExperienceOptions { get; set; }
        public string ListItemEntityTypeFullName { get; set; }
        public int MajorVersionLimit { get; set; }
        public int MajorWithMinorVersionsLimit { get; set; }
        public bool MultipleDataList { get; set; }
        public bool NoCrawl { get; set; }
        public string ParentWebPath { get; set; }
        public string ParentWebUrl { get; set; }
        public bool ParserDisabled { get; set; }
        public bool ServerTemplateCanCreateFolders { get; set; }
        public Guid TemplateFeatureId { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Null unless the entry carries a link titled RootFolder whose inline content holds a
        /// nested entry, that is, unless the folder was expanded in the response.
        /// </summary>
        public IFolder RootFolder { get; set; }

        /// <summary>
        /// Stateless parsing entry points; every method works only from the XElement passed in, so
        /// calls can be made in any order.
        /// </summary>
        public static class RestXmlFactory
        {
            /// <summary>
            /// Delegates to the generic version with ListInformation itself, so it throws on a null
            /// element, returns null when the entry is flagged as null, and throws
            /// MalformedXmlException when the properties block is missing.
            /// </summary>
            [CanBeNull]
            public static ListInformation CreateListInformation(XElement listElement)
            {
                return CreateListInformationByType<ListInformation>(listElement);
            }

            /// <summary>
            /// Maps a feed element to one ListInformation per entry child.
            /// </summary>
            [NotNull]
            [ItemNotNull]
            public static IReadOnlyList<ListInformation> CreateListInformationCollection(XElement listCollectionElement)
            {
                // Only the feed element is checked here; each entry is checked again inside the
                // generic factory.
                if (listCollectionElement is null)
                    throw new ArgumentNullException(nameof(listCollectionElement));

                // Elements looks only at direct children, so entries nested deeper, such as
                // expanded RootFolder entries, are not picked up. ToList parses every entry right
                // away, so one malformed entry makes the whole call throw. A feed with no entry
                // children gives an empty list.
                return listCollectionElement.Elements(XmlNames.Entry).Select(CreateListInformationByType<ListInformation>).ToList();
            }

            /// <summary>
            /// The new() constraint lets a caller ask for a subclass of ListInformation and get it
            /// back with every base property filled by the same parsing code.
            /// </summary>
            [CanBeNull]
            public static T CreateListInformationByType<T>(XElement listElement) where T : ListInformation, new()
            {
                // Fails fast on null; without this the null-attribute lookup below would throw a
                // NullReferenceException instead.
                if (listElement is null)
                    throw new ArgumentNullException(nameof(listElement));

                // Convert.ToBoolean accepts "true" or "false" in any letter case, so m:null="true"
                // makes the method return null before any further parsing. Any other attribute
                // text throws a FormatException. With no attribute, parsing goes on.
                if (listElement.Attribute(MetadataProvider.XmlNames.NullAttributeName) is { } elementNullableAttribute &&
                    Convert.ToBoolean(elementNullableAttribute.Value))
                    return null;

                // Create folder outside the element properties section since we don't want to interfere with parsing.
                var entryElement = listElement.Elements(XmlNames.Link).FirstOrDefault(l => l.Attribute(XmlNames.LinkTitle)?.Value == "RootFolder")
                          ?.Element(XmlNames.Inline)?.Element(XmlNames.Entry);

                // The root folder is optional: no matching link, or no inline entry inside it,
                // leaves RootFolder null instead of raising an error.
                var folder = entryElement is null
                    ? null
                    : FolderInformation.RestXmlFactory.Create(entryElement);

                // Gets list info element.
                var infoElement = listElement.Element(XmlNames.Content)?.Element(XmlNames.Properties)
                                  ?? throw new MalformedXmlException("ListInformation.RestXmlFactory: Can't find entry.content.properties", listElement);

                // Fallbacks are fixed per property. Most booleans fall back to false, but
                // AllowContentTypes, EnableAttachments, EnableRequestSignOff and
                // ServerTemplateCanCreateFolders fall back to true. For example, a properties
                // block without EnableAttachments and without Hidden gives EnableAttachments =
                // true and Hidden = false. Numbers fall back to 0, dates to DateTime.MinValue and
                // GUIDs to Guid.Empty. Changing one of these fallbacks changes what callers see
                // for every entry that lacks that element.
                return new T
                {
                    ObjectRestUrl = listElement.GetElementAsStringWithNullCheck(XmlNames.RestId),
                    // Parser.
                    AllowContentTypes = infoElement.GetElementValueAsBool(XmlNames.AllowContentTypes) ?? true,
                    BaseTemplate = infoElement.GetElementValueAsInt(XmlNames.BaseTemplate) ?? default,
                    BaseType = infoElement.GetElementValueAsInt(XmlNames.BaseType) ?? default,
                    ContentTypesEnabled = infoElement.GetElementValueAsBool(XmlNames.ContentTypesEnabled) ?? default,
                    CrawlNonDefaultViews = infoElement.GetElementValueAsBool(XmlNames.CrawlNonDefaultViews) ?? default,
                    Created = infoElement.GetElementValueAsDateTime(XmlNames.Created) ?? DateTime.MinValue,
                    CurrentChangeToken = infoElement.Element(XmlNames.CurrentChangeToken)?.GetElementAsStringWithNullCheck(XmlNames.StringValue),
                    DefaultContentApprovalWorkflowId = infoElement.GetElementValueAsGuid(XmlNames.DefaultContentApprovalWorkflowId) ?? Guid.Empty,
                    DefaultItemOpenUseListSetting = infoElement.GetElementValueAsBool(XmlNames.DefaultItemOpenUseListSetting) ?? default,
                    Description = infoElement.GetElementAsStringWithNullCheck(XmlNames.Description),
                    Direction = infoElement.GetElementAsStringWithNullCheck(XmlNames.Direction),
                    DisableGridEditing = infoElement.GetElementValueAsBool(XmlNames.DisableGridEditing) ?? default,
                    DocumentTemplateUrl = infoElement.GetElementAsStringWithNullCheck(XmlNames.DocumentTemplateUrl),
                    DraftVersionVisibility = infoElement.GetElementValueAsInt(XmlNames.DraftVersionVisibility) ?? default,
                    EnableAttachments = infoElement.GetElementValueAsBool(XmlNames.EnableAttachments) ?? true,
                    EnableFolderCreation = infoElement.GetElementValueAsBool(XmlNames.EnableFolderCreation) ?? default,
                    EnableMinorVersions = infoElement.GetElementValueAsBool(XmlNames.EnableMinorVersions) ?? default,
                    EnableModeration = infoElement.GetElementValueAsBool(XmlNames.EnableModeration) ?? default,
                    EnableRequestSignOff = infoElement.GetElementValueAsBool(XmlNames.EnableRequestSignOff) ?? true,
                    EnableVersioning = infoElement.GetElementValueAsBool(XmlNames.EnableVersioning) ?? default,
                    EntityTypeName = infoElement.GetElementAsStringWithNullCheck(XmlNames.EntityTypeName),
                    ExemptFromBlockDownloadOfNonViewableFiles = infoElement.GetElementValueAsBool(XmlNames.ExemptFromBlockDownloadOfNonViewableFiles) ?? default,
                    FileSavePostProcessingEnabled = infoElement.GetElementValueAsBool(XmlNames.FileSavePostProcessingEnabled) ?? default,
                    ForceCheckout = infoElement.GetElementValueAsBool(XmlNames.ForceCheckout) ?? default,
                    HasExternalDataSource = infoElement.GetElementValueAsBool(XmlNames.HasExternalDataSource) ?? default,
                    Hidden = infoElement.GetElementValueAsBool(XmlNames.Hidden) ?? default,
                    Id = infoElement.GetElementValueAsGuid(XmlNames.Id) ?? Guid.Empty,
                    ImagePath = infoElement.Element(XmlNames.ImagePath)?.GetElementAsStringWithNullCheck(XmlNames.DecodedUrl),
                    ImageUrl = infoElement.GetElementAsStringWithNullCheck(XmlNames.ImageUrl),
                    IrmEnabled = infoElement.GetElementValueAsBool(XmlNames.IrmEnabled) ?? default,
                    IrmExpire = infoElement.GetElementValueAsBool(XmlNames.IrmExpire) ?? default,
                    IrmReject = infoElement.GetElementValueAsBool(XmlNames.IrmReject) ?? default,
                    IsApplicationList = infoElement.GetElementValueAsBool(XmlNames.IsApplicationList) ?? default,
                    IsCatalog = infoElement.GetElementValueAsBool(XmlNames.IsCatalog) ?? default,
                    IsPrivate = infoElement.GetElementValueAsBool(XmlNames.IsPrivate) ?? default,
                    ItemCount = infoElement.GetElementValueAsInt(XmlNames.ItemCount) ?? default,
                    LastItemDeletedDate = infoElement.GetElementValueAsDateTime(XmlNames.LastItemDeletedDate) ?? DateTime.MinValue,
                    LastItemModifiedDate = infoElement.GetElementValueAsDateTime(XmlNames.LastItemModifiedDate) ?? DateTime.MinValue,
                    LastItemUserModifiedDate = infoElement.GetElementValueAsDateTime(XmlNames.LastItemUserModifiedDate) ?? DateTime.MinValue,
                    ListExperienceOptions = infoElement.GetElementValueAsInt(XmlNames.ListExperienceOptions) ?? default,
                    ListItemEntityTypeFullName = infoElement.GetElementAsStringWithNullCheck(XmlNames.ListItemEntityTypeFullName),
                    MajorVersionLimit = infoElement.GetElementValueAsInt(XmlNames.MajorVersionLimit) ?? default,
                    MajorWithMinorVersionsLimit = infoElement.GetElementValueAsInt(XmlNames.MajorWithMinorVersionsLimit) ?? default,
                    MultipleDataList = infoElement.GetElementValueAsBool(XmlNames.MultipleDataList) ?? default,
                    NoCrawl = infoElement.GetElementValueAsBool(XmlNames.NoCrawl) ?? default,
                    ParentWebPath = infoElement.GetElementAsStringWithNullCheck(XmlNames.ParentWebPath),
                    ParentWebUrl = infoElement.GetElementAsStringWithNullCheck(XmlNames.ParentWebUrl),
                    ParserDisabled = infoElement.GetElementValueAsBool(XmlNames.ParserDisabled) ?? default,
                    ServerTemplateCanCreateFolders = infoElement.GetElementValueAsBool(XmlNames.ServerTemplateCanCreateFolders) ?? true,
                    TemplateFeatureId = infoElement.GetElementValueAsGuid(XmlNames.TemplateFeatureId) ?? Guid.Empty,
                    Title = infoElement.GetElementAsStringWithNullCheck(XmlNames.Title),
                    RootFolder = folder
                };
            }

            /// <summary>
            /// Qualified names used by the factory. A lookup matches only when both the namespace
            /// and the local name agree with the XML, so a name built in the wrong namespace
            /// silently finds nothing and the property takes its fallback value.
            /// </summary>
            internal static class XmlNames
            {
                /// <summary>
                /// Atom namespace, used for the envelope elements: entry, link, id and content.
                /// </summary>
                [NotNull] public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";
                /// <summary>
                /// OData metadata namespace, used for the inline wrapper and the properties
                /// container.
                /// </summary>
                [NotNull] public static readonly XNamespace MetadataNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

                [NotNull] public static readonly XName Entry = RootNameSpace + "entry";
                [NotNull] public static readonly XName Link = RootNameSpace + "link";
                /// <summary>
                /// Left without a namespace because an attribute with no prefix is in no namespace,
                /// even inside an Atom link element.
                /// </summary>
                [NotNull] public static readonly XName LinkTitle = "title";
                [NotNull] public static readonly XName Inline = MetadataNameSpace + "inline";
                [NotNull] public static readonly XName RestId = RootNameSpace + "id";
                [NotNull] public static readonly XName Content = RootNameSpace + "content";
                [NotNull] public static readonly XName Properties = MetadataNameSpace + "properties";

                /// <summary>
                /// OData data namespace; every list setting under the properties block, plus the
                /// nested StringValue and DecodedUrl children, lives here.
                /// </summary>
                [NotNull] public static readonly XNamespace PropertyNameSpace = "http://schemas.microsoft.com/ado/2007/08/dataservices";
                [NotNull] public static readonly XName AllowContentTypes = PropertyNameSpace + "AllowContentTypes";
                [NotNull] public static readonly XName BaseTemplate = PropertyNameSpace + "BaseTemplate";
                [NotNull] public static readonly XName BaseType = PropertyNameSpace + "BaseType";
                [NotNull] public static readonly XName ContentTypesEnabled = PropertyNameSpace + "ContentTypesEnabled";
                [NotNull] public static readonly XName CrawlNonDefaultViews = PropertyNameSpace + "CrawlNonDefaultViews";
                [NotNull] public static readonly XName Created = PropertyNameSpace + "Created";
                [NotNull] public static readonly XName CurrentChangeToken = PropertyNameSpace + "CurrentChangeToken";
                /// <summary>
                /// Child of CurrentChangeToken that holds the token text; the factory reads it
                /// through CurrentChangeToken rather than directly from the properties block.
                /// </summary>
                [NotNull] public static readonly XName StringValue = PropertyNameSpace + "StringValue";
                [NotNull] public static readonly XName DefaultContentApprovalWorkflowId = PropertyNameSpace + "DefaultContentApprovalWorkflowId";
                [NotNull] public static readonly XName DefaultItemOpenUseListSetting = PropertyNameSpace + "DefaultItemOpenUseListSetting";
                [NotNull] public static readonly XName Description = PropertyNameSpace + "Description";
                [NotNull] public static readonly XName Direction = PropertyNameSpace + "Direction";
                [NotNull] public static readonly XName DisableGridEditing = PropertyNameSpace + "DisableGridEditing";
                [NotNull] public static readonly XName DocumentTemplateUrl = PropertyNameSpace + "DocumentTemplateUrl";
                [NotNull] public static readonly XName DraftVersionVisibility = PropertyNameSpace + "DraftVersionVisibility";
                [NotNull] public static readonly XName EnableAttachments = PropertyNameSpace + "EnableAttachments";
                [NotNull] public static readonly XName EnableFolderCreation = PropertyNameSpace + "EnableFolderCreation";
                [NotNull] public static readonly XName EnableMinorVersions = PropertyNameSpace + "EnableMinorVersions";
                [NotNull] public static readonly XName EnableModeration = PropertyNameSpace + "EnableModeration";
                [NotNull] public static readonly XName EnableRequestSignOff = PropertyNameSpace + "EnableRequestSignOff";
                [NotNull] public static readonly XName EnableVersioning = PropertyNameSpace + "EnableVersioning";
                [NotNull] public static readonly XName EntityTypeName = PropertyNameSpace + "EntityTypeName";
                [NotNull] public static readonly XName ExemptFromBlockDownloadOfNonViewableFiles = PropertyNameSpace + "ExemptFromBlockDownloadOfNonViewableFiles";
                [NotNull] public static readonly XName FileSavePostProcessingEnabled = PropertyNameSpace + "FileSavePostProcessingEnabled";
                [NotNull] public static readonly XName ForceCheckout = PropertyNameSpace + "ForceCheckout";
                [NotNull] public static readonly XName HasExternalDataSource = PropertyNameSpace + "HasExternalDataSource";
                [NotNull] public static readonly XName Hidden = PropertyNameSpace + "Hidden";
                [NotNull] public static readonly XName Id = PropertyNameSpace + "Id";
                [NotNull] public static readonly XName ImagePath = PropertyNameSpace + "ImagePath";
                /// <summary>
                /// Child of ImagePath; the factory reads ImagePath's text from this element.
                /// </summary>
                [NotNull] public static readonly XName DecodedUrl = PropertyNameSpace + "DecodedUrl";
                [NotNull] public static readonly XName ImageUrl = PropertyNameSpace + "ImageUrl";
                [NotNull] public static readonly XName IrmEnabled = PropertyNameSpace + "IrmEnabled";
                [NotNull] public static readonly XName IrmExpire = PropertyNameSpace + "IrmExpire";
                [NotNull] public static readonly XName IrmReject = PropertyNameSpace + "IrmReject";
                [NotNull] public static readonly XName IsApplicationList = PropertyNameSpace + "IsApplicationList";
                [NotNull] public static readonly XName IsCatalog = PropertyNameSpace + "IsCatalog";
                [NotNull] public static readonly XName IsPrivate = PropertyNameSpace + "IsPrivate";
                [NotNull] public static readonly XName ItemCount = PropertyNameSpace + "ItemCount";
                [NotNull] public static readonly XName LastItemDeletedDate = PropertyNameSpace + "LastItemDeletedDate";
                [NotNull] public static readonly XName LastItemModifiedDate = PropertyNameSpace + "LastItemModifiedDate";
                [NotNull] public static readonly XName LastItemUserModifiedDate = PropertyNameSpace + "LastItemUserModifiedDate";
                [NotNull] public static readonly XName ListExperienceOptions = PropertyNameSpace + "ListExperienceOptions";
                [NotNull] public static readonly XName ListItemEntityTypeFullName = PropertyNameSpace + "ListItemEntityTypeFullName";
                [NotNull] public static readonly XName MajorVersionLimit = PropertyNameSpace + "MajorVersionLimit";
                [NotNull] public static readonly XName MajorWithMinorVersionsLimit = PropertyNameSpace + "MajorWithMinorVersionsLimit";
                [NotNull] public static readonly XName MultipleDataList = PropertyNameSpace + "MultipleDataList";
                [NotNull] public static readonly XName NoCrawl = PropertyNameSpace + "NoCrawl";
                [NotNull] public static readonly XName ParentWebPath = PropertyNameSpace + "ParentWebPath";
                [NotNull] public static readonly XName ParentWebUrl = PropertyNameSpace + "ParentWebUrl";
                [NotNull] public static readonly XName ParserDisabled = PropertyNameSpace + "ParserDisabled";
                [NotNull] public static readonly XName ServerTemplateCanCreateFolders = PropertyNameSpace + "ServerTemplateCanCreateFolders";
                [NotNull] public static readonly XName TemplateFeatureId = PropertyNameSpace + "TemplateFeatureId";
                /// <summary>
                /// Title, like the other string properties, is read through
                /// GetElementAsStringWithNullCheck. Its result when the element is absent depends
                /// on that helper and not on a fallback set here.
                /// </summary>
                [NotNull] public static readonly XName Title = PropertyNameSpace + "Title";
            }
        }
    }
}
