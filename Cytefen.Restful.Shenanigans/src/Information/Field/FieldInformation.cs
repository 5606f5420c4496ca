/*
 * Models a single SharePoint field as a flat set of settable properties and builds it from two XML
 * shapes. The REST path reads an Atom entry whose OData property elements sit under
 * entry/content/properties. It applies a fixed fallback for every property whose helper returns
 * null, then derives FieldType from the numeric FieldTypeKind. The schema path either pulls the
 * SchemaXml text out of such an entry and parses it, or takes an already parsed Field element, and
 * reads that element's attributes instead. XmlNames and XmlSchemaNames hold the names each path
 * looks up; the factory keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Extensions.Parsing;
using Cytefen.Restful.Shenanigans.Information.Field.FieldEnums;
using Cytefen.Restful.Shenanigans.Information.Field.FieldKind;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;
using Cytefen.SharePoint.Abstractions.Model;

namespace Cytefen.Restful.Shenanigans.Information.Field
{
    /// <summary>
    /// Plain data holder with public setters everywhere, so nothing keeps related properties in
    /// step. For example, FieldType and FieldTypeKind agree only because CreateFieldInformation
    /// sets one from the other, and a caller can later set either alone.
    /// </summary>
    [PublicAPI]
    public class FieldInformation : IField
    {
        /// <summary>
        /// Used by all factory methods, which then fill every other property through an object
        /// initializer. A null name becomes an empty string, so the NotNull promise on InternalName
        /// holds from construction.
        /// </summary>
        public FieldInformation(string internalName)
        {
            InternalName = internalName ?? string.Empty;
        }

        /// <summary>
        /// Sets only the listed properties; every other one keeps its type default (false, 0, null
        /// or Guid.Empty). That differs from the factory fallbacks: CanBeDeleted, Sortable and
        /// MaxLength come out as false, false and 0 here, but true, true and 255 from the REST
        /// factory when the XML lacks them.
        /// </summary>
        public FieldInformation(Guid id, string internalName, SharePointFieldType fieldType, string typeAsString,
            XElement schemaXElement, string jsLink, string lookupList, string lookupField, Guid lookupWebId,
            bool readOnlyField, bool allowMultipleValues, Guid? termSetId, string defaultValue)
        {
            Id = id;
            FieldType = fieldType;
            // Unlike the single-argument constructor, a null name is rejected here with
            // ArgumentNullException rather than turned into an empty string.
            InternalName = internalName ?? throw new ArgumentNullException(nameof(internalName));
            JSLink = jsLink;
            TypeAsString = typeAsString;
            // The element reference is stored as passed, so later changes to that XElement show
            // through SchemaXml.
            SchemaXml = schemaXElement;
            LookupList = lookupList;
            LookupField = lookupField;
            LookupWebId = lookupWebId;
            ReadOnlyField = readOnlyField;
            AllowMultipleValues = allowMultipleValues;
            // A missing term set is stored as Guid.Empty, the same value both factories use when
            // TermSetId is absent, so callers test against Guid.Empty rather than null.
            TermSetId = termSetId ?? Guid.Empty;
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// The REST path fills this from the entry's Atom id element. The schema path fills it from
        /// the optional objectRestUrl argument, which is null when
        /// CreateFieldInformationByFieldSchemaElement is called directly.
        /// </summary>
        public string ObjectRestUrl { get; set; }
        public bool AutoIndexed { get; set; }
        public bool CanBeDeleted { get; set; }
        public Guid ClientSideComponentId { get; set; }
        public string ClientSideComponentProperties { get; set; }
        public string CustomFormatter { get; set; }
        public string DefaultFormula { get; set; }
        /// <summary>
        /// The REST path reads a DefaultValue property element; the schema path reads a child
        /// element named Default, not an attribute.
        /// </summary>
        public string DefaultValue { get; set; }
        public string Description { get; set; }
        public string Direction { get; set; }
        public bool EnforceUniqueValues { get; set; }
        /// <summary>
        /// The REST path copies the server's value. The schema path derives it from Name: a name
        /// starting with an underscore gets the OData_ prefix, so "_Status" becomes
        /// "OData__Status", while "Status" stays "Status".
        /// </summary>
        public string EntityPropertyName { get; set; }
        public bool Filterable { get; set; }
        public bool FromBaseType { get; set; }
        public string Group { get; set; }
        public bool Hidden { get; set; }
        public Guid Id { get; set; }
        public bool Indexed { get; set; }

        /// <summary>
        /// Both constructors keep this non-null, but the setter accepts null, so the promise lasts
        /// only until someone assigns null.
        /// </summary>
        [NotNull]
        public string InternalName { get; set; }

        public string JSLink { get; set; }
        public bool PinnedToFiltersPane { get; set; }
        public bool ReadOnlyField { get; set; }
        public bool Required { get; set; }
        /// <summary>
        /// From REST this is parsed from the SchemaXml property text and is null when that text is
        /// null or whitespace. From the schema path it is the Field element itself.
        /// </summary>
        public XElement SchemaXml { get; set; }
        public string Scope { get; set; }
        public bool Sealed { get; set; }
        /// <summary>
        /// Filled only by the REST factory, with 0 as fallback; the schema path leaves it at 0 as
        /// well.
        /// </summary>
        public int ShowInFiltersPane { get; set; }
        public bool Sortable { get; set; }
        public string StaticName { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// REST path: the integer property, 0 when absent. Schema path: the Type attribute parsed
        /// into FieldKindInformationEnum and cast to int, with Invalid as fallback, so the two
        /// paths can yield different numbers for the same field.
        /// </summary>
        public int FieldTypeKind { get; set; }
        /// <summary>
        /// Only CreateFieldInformation sets this, from FieldTypeKind. Fields built through the
        /// schema path keep the enum's default value.
        /// </summary>
        public SharePointFieldType FieldType { get; set; }
        /// <summary>
        /// On the schema path this is the raw text of the Type attribute, the same attribute parsed
        /// into FieldTypeKind.
        /// </summary>
        public string TypeAsString { get; set; }
        public string TypeDisplayName { get; set; }
        public string TypeShortDescription { get; set; }
        public string ValidationFormula { get; set; }
        public string ValidationMessage { get; set; }
        /// <summary>
        /// -1 stands for no display format: it is the REST fallback and what GetDisplayFormatValue
        /// returns for kinds without a format.
        /// </summary>
        public int DisplayFormat { get; set; }
        /// <summary>
        /// Both factories fall back to double.MaxValue here and double.MinValue for MinimumValue,
        /// so a field without limits reads as spanning the whole double range.
        /// </summary>
        public double MaximumValue { get; set; }
        public double MinimumValue { get; set; }
        public bool ShowAsPercentage { get; set; }
        public bool AllowMultipleValues { get; set; }
        /// <summary>
        /// Filled only by the REST factory through GetElementAsStringCollection; the schema path
        /// leaves it null.
        /// </summary>
        public IReadOnlyList<string> DependentLookupInternalNames { get; set; }
        public bool IsDependentLookup { get; set; }
        public bool IsRelationship { get; set; }
        public string LookupField { get; set; }
        public string LookupList { get; set; }
        /// <summary>
        /// The schema path forces this to Guid.Empty whenever the field's SourceID matches the
        /// SharePoint source string, even if a WebId attribute is present.
        /// </summary>
        public Guid LookupWebId { get; set; }
        public string PrimaryFieldId { get; set; }
        public int RelationshipDeleteBehavior { get; set; }
        public bool UnlimitedLengthInDocumentLibrary { get; set; }
        public bool AllowDisplay { get; set; }
        public bool Presence { get; set; }
        public int SelectionGroup { get; set; }
        public int SelectionMode { get; set; }
        public int MaxLength { get; set; }
        public bool FillInChoice { get; set; }
        public string Mappings { get; set; }
        /// <summary>
        /// On the schema path this is null when the Field element has no CHOICES child; otherwise
        /// it holds the CHOICE entries under it.
        /// </summary>
        public IReadOnlyList<string> Choices { get; set; }
        public int EditFormat { get; set; }
        public bool AllowHyperlink { get; set; }
        public bool AppendOnly { get; set; }
        public int NumberOfLines { get; set; }
        public bool RestrictedMode { get; set; }
        public bool RichText { get; set; }
        public bool WikiLinking { get; set; }
        public bool EnableLookup { get; set; }
        public Guid AnchorId { get; set; }
        public bool CreateValuesInEditForm { get; set; }
        public bool IsAnchorValid { get; set; }
        public bool IsKeyword { get; set; }
        public bool IsPathRendered { get; set; }
        public bool IsTermSetValid { get; set; }
        public bool Open { get; set; }
        public Guid SspId { get; set; }
        public string TargetTemplate { get; set; }
        public Guid TermSetId { get; set; }
        public Guid TextField { get; set; }
        public bool UserCreated { get; set; }
        /// <summary>
        /// These three flags are set only by the schema path, with true as fallback. The REST path
        /// never assigns them, so they stay false there.
        /// </summary>
        public bool ShowInDisplayForm { get; set; }
        public bool ShowInEditForm { get; set; }
        public bool ShowInNewForm { get; set; }


        /// <summary>
        /// Stateless set of static builders; the only data shared between calls are the readonly
        /// name tables, so calls may run in any order.
        /// </summary>
        public static class RestXmlFactory
        {
            /// <summary>
            /// Names for the REST Atom entry. Each property element lives in the dataservices
            /// namespace and is named exactly like the matching FieldInformation property, so the
            /// REST factory can read one element per property.
            /// </summary>
            internal static class XmlNames
            {
                /// <summary>
                /// Atom namespace for the entry, id and content wrappers around the properties.
                /// </summary>
                [NotNull]
                public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";

                /// <summary>
                /// Metadata namespace, used only for the properties container element.
                /// </summary>
                [NotNull]
                public static readonly XNamespace MetadataNameSpace =
                    "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

                /// <summary>
                /// Namespace of every individual property element inside properties; a property
                /// looked up without it would not be found.
                /// </summary>
                [NotNull]
                public static readonly XNamespace PropertyNameSpace =
                    "http://schemas.microsoft.com/ado/2007/08/dataservices";

                [NotNull] public static readonly XName Entry = RootNameSpace + "entry";
                /// <summary>
                /// Atom id of an entry, read from the entry itself (not from properties) into
                /// ObjectRestUrl.
                /// </summary>
                [NotNull] public static readonly XName RestId = RootNameSpace + "id";
                [NotNull] public static readonly XName Content = RootNameSpace + "content";
                /// <summary>
                /// The properties container sits in the metadata namespace while its children use
                /// the property namespace. Mixing the two makes the Element lookups return null.
                /// </summary>
                [NotNull] public static readonly XName Properties = MetadataNameSpace + "properties";
                [NotNull] public static readonly XName AutoIndexed = PropertyNameSpace + "AutoIndexed";
                [NotNull] public static readonly XName CanBeDeleted = PropertyNameSpace + "CanBeDeleted";

                [NotNull]
                public static readonly XName ClientSideComponentId = PropertyNameSpace + "ClientSideComponentId";

                [NotNull]
                public static readonly XName ClientSideComponentProperties =
                    PropertyNameSpace + "ClientSideComponentProperties";

                [NotNull] public static readonly XName CustomFormatter = PropertyNameSpace + "CustomFormatter";
                [NotNull] public static readonly XName DefaultFormula = PropertyNameSpace + "DefaultFormula";
                [NotNull] public static readonly XName DefaultValue = PropertyNameSpace + "DefaultValue";
                [NotNull] public static readonly XName Description = PropertyNameSpace + "Description";
                [NotNull] public static readonly XName Direction = PropertyNameSpace + "Direction";
                [NotNull] public static readonly XName EnforceUniqueValues = PropertyNameSpace + "EnforceUniqueValues";
                [NotNull] public static readonly XName EntityPropertyName = PropertyNameSpace + "EntityPropertyName";
                [NotNull] public static readonly XName Filterable = PropertyNameSpace + "Filterable";
                [NotNull] public static readonly XName FromBaseType = PropertyNameSpace + "FromBaseType";
                [NotNull] public static readonly XName Group = PropertyNameSpace + "Group";
                [NotNull] public static readonly XName Hidden = PropertyNameSpace + "Hidden";
                [NotNull] public static readonly XName Id = PropertyNameSpace + "Id";
                [NotNull] public static readonly XName Indexed = PropertyNameSpace + "Indexed";
                [NotNull] public static readonly XName InternalName = PropertyNameSpace + "InternalName";
                [NotNull] public static readonly XName JSLink = PropertyNameSpace + "JSLink";

                [NotNull] public static readonly XName PinnedToFiltersPane = PropertyNameSpace + "PinnedToFiltersPane";
                [NotNull] public static readonly XName ReadOnlyField = PropertyNameSpace + "ReadOnlyField";
                [NotNull] public static readonly XName Required = PropertyNameSpace + "Required";
                /// <summary>
                /// Carries the field schema as text; the REST factory parses it with
                /// ParseSchemaXmlOrNull.
                /// </summary>
                [NotNull] public static readonly XName SchemaXml = PropertyNameSpace + "SchemaXml";
                [NotNull] public static readonly XName Scope = PropertyNameSpace + "Scope";
                [NotNull] public static readonly XName Sealed = PropertyNameSpace + "Sealed";
                [NotNull] public static readonly XName ShowInFiltersPane = PropertyNameSpace + "ShowInFiltersPane";
                [NotNull] public static readonly XName Sortable = PropertyNameSpace + "Sortable";
                [NotNull] public static readonly XName StaticName = PropertyNameSpace + "StaticName";
                [NotNull] public static readonly XName Title = PropertyNameSpace + "Title";
                /// <summary>
                /// Numeric kind of the field; CreateFieldInformation converts it into
                /// SharePointFieldType after all properties are read.
                /// </summary>
                [NotNull] public static readonly XName FieldTypeKind = PropertyNameSpace + "FieldTypeKind";
                [NotNull] public static readonly XName TypeAsString = PropertyNameSpace + "TypeAsString";
                [NotNull] public static readonly XName TypeDisplayName = PropertyNameSpace + "TypeDisplayName";
                [NotNull] public static readonly XName TypeShortDescription = PropertyNameSpace + "TypeShortDescription";
                [NotNull] public static readonly XName ValidationFormula = PropertyNameSpace + "ValidationFormula";
                [NotNull] public static readonly XName ValidationMessage = PropertyNameSpace + "ValidationMessage";
                [NotNull] public static readonly XName AllowMultipleValues = PropertyNameSpace + "AllowMultipleValues";

                /// <summary>
                /// Read as a string collection rather than a single value, like Choices further
                /// down.
                /// </summary>
                [NotNull]
                public static readonly XName DependentLookupInternalNames =
                    PropertyNameSpace + "DependentLookupInternalNames";

                [NotNull] public static readonly XName IsDependentLookup = PropertyNameSpace + "IsDependentLookup";
                [NotNull] public static readonly XName IsRelationship = PropertyNameSpace + "IsRelationship";
                [NotNull] public static readonly XName LookupField = PropertyNameSpace + "LookupField";
                [NotNull] public static readonly XName LookupList = PropertyNameSpace + "LookupList";
                [NotNull] public static readonly XName LookupWebId = PropertyNameSpace + "LookupWebId";
                [NotNull] public static readonly XName PrimaryFieldId = PropertyNameSpace + "PrimaryFieldId";

                [NotNull]
                public static readonly XName RelationshipDeleteBehavior = PropertyNameSpace + "RelationshipDeleteBehavior";

                [NotNull]
                public static readonly XName UnlimitedLengthInDocumentLibrary =
                    PropertyNameSpace + "UnlimitedLengthInDocumentLibrary";

                [NotNull] public static readonly XName AllowDisplay = PropertyNameSpace + "AllowDisplay";
                [NotNull] public static readonly XName Presence = PropertyNameSpace + "Presence";
                [NotNull] public static readonly XName SelectionGroup = PropertyNameSpace + "SelectionGroup";
                [NotNull] public static readonly XName SelectionMode = PropertyNameSpace + "SelectionMode";
                [NotNull] public static readonly XName MaxLength = PropertyNameSpace + "MaxLength";
                [NotNull] public static readonly XName DisplayFormat = PropertyNameSpace + "DisplayFormat";
                [NotNull] public static readonly XName MaximumValue = PropertyNameSpace + "MaximumValue";
                [NotNull] public static readonly XName MinimumValue = PropertyNameSpace + "MinimumValue";
                [NotNull] public static readonly XName ShowAsPercentage = PropertyNameSpace + "ShowAsPercentage";
                [NotNull] public static readonly XName FillInChoice = PropertyNameSpace + "FillInChoice";
                [NotNull] public static readonly XName Mappings = PropertyNameSpace + "Mappings";
                [NotNull] public static readonly XName Choices = PropertyNameSpace + "Choices";
                [NotNull] public static readonly XName EditFormat = PropertyNameSpace + "EditFormat";
                [NotNull] public static readonly XName AllowHyperlink = PropertyNameSpace + "AllowHyperlink";
                [NotNull] public static readonly XName AppendOnly = PropertyNameSpace + "AppendOnly";
                [NotNull] public static readonly XName NumberOfLines = PropertyNameSpace + "NumberOfLines";
                [NotNull] public static readonly XName RestrictedMode = PropertyNameSpace + "RestrictedMode";
                [NotNull] public static readonly XName RichText = PropertyNameSpace + "RichText";
                [NotNull] public static readonly XName WikiLinking = PropertyNameSpace + "WikiLinking";
                [NotNull] public static readonly XName EnableLookup = PropertyNameSpace + "EnableLookup";
                [NotNull] public static readonly XName AnchorId = PropertyNameSpace + "AnchorId";
                [NotNull] public static readonly XName CreateValuesInEditForm = PropertyNameSpace + "CreateValuesInEditForm";
                [NotNull] public static readonly XName IsAnchorValid = PropertyNameSpace + "IsAnchorValid";
                [NotNull] public static readonly XName IsKeyword = PropertyNameSpace + "IsKeyword";
                [NotNull] public static readonly XName IsPathRendered = PropertyNameSpace + "IsPathRendered";
                [NotNull] public static readonly XName IsTermSetValid = PropertyNameSpace + "IsTermSetValid";
                [NotNull] public static readonly XName Open = PropertyNameSpace + "Open";
                [NotNull] public static readonly XName SspId = PropertyNameSpace + "SspId";
                [NotNull] public static readonly XName TargetTemplate = PropertyNameSpace + "TargetTemplate";
                [NotNull] public static readonly XName TermSetId = PropertyNameSpace + "TermSetId";
                [NotNull] public static readonly XName TextField = PropertyNameSpace + "TextField";
                [NotNull] public static readonly XName UserCreated = PropertyNameSpace + "UserCreated";
            }

            /// <summary>
            /// Builds one FieldInformation per direct child of the given element named Atom entry,
            /// in document order. Any other children are ignored, and a feed with no entries gives
            /// an empty list.
            /// </summary>
            [ItemNotNull]
            [NotNull]
            public static IReadOnlyList<FieldInformation> CreateFieldInformationCollection(XElement fieldCollectionElement)
            {
                if (fieldCollectionElement == null)
                {
                    throw new ArgumentNullException(nameof(fieldCollectionElement));
                }

                // ToList runs every conversion right here. A single entry without
                // content/properties therefore throws MalformedXmlException from this call and no
                // partial list is returned.
                return fieldCollectionElement.Elements(XmlNames.Entry).Select(CreateFieldInformation).ToList();
            }

            /// <summary>
            /// Converts one REST Atom entry into a FieldInformation, taking every value from the
            /// OData property elements under entry/content/properties.
            /// </summary>
            [NotNull]
            public static FieldInformation CreateFieldInformation(XElement fieldElement)
            {
                if (fieldElement == null)
                {
                    throw new ArgumentNullException(nameof(fieldElement));
                }

                // The null-conditional lets a missing content element fall through as null, so a
                // missing content and a missing properties element lead to the same exception
                // below.
                XElement contentPropertiesElement = fieldElement.Element(XmlNames.Content)?.Element(XmlNames.Properties);

                if (contentPropertiesElement == null)
                {
                    // The offending entry travels with the exception so the caller can see which
                    // element lacked the properties block.
                    throw new MalformedXmlException("FieldInformation.RestXmlFactory: Can't find entry.content.properties",
                        fieldElement);
                }

                XElement contentPropertyElement = contentPropertiesElement;

                // The constructor runs before the initializer, so InternalName is fixed first
                // (empty when the element is missing). Each property is then read, and the
                // fallback after ?? applies whenever the helper returns null. Most flags fall back
                // to false, but CanBeDeleted, Filterable, Sortable,
                // UnlimitedLengthInDocumentLibrary, AllowDisplay, Presence, RestrictedMode,
                // IsAnchorValid and IsTermSetValid fall back to true. Integers use 0 except
                // SelectionMode 1, MaxLength 255, NumberOfLines 6 and DisplayFormat -1. A
                // malformed non-blank SchemaXml makes the whole call throw.
                var field =
                    new FieldInformation(contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.InternalName) ??
                        string.Empty)
                    {
                        ObjectRestUrl = fieldElement.GetElementAsStringWithNullCheck(XmlNames.RestId),
                        AutoIndexed = contentPropertyElement.GetElementValueAsBool(XmlNames.AutoIndexed) ?? false,
                        CanBeDeleted = contentPropertyElement.GetElementValueAsBool(XmlNames.CanBeDeleted) ?? true,
                        ClientSideComponentId =
                            contentPropertyElement.GetElementValueAsGuid(XmlNames.ClientSideComponentId) ?? Guid.Empty,
                        ClientSideComponentProperties =
                            contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.ClientSideComponentProperties),
                        CustomFormatter = contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.CustomFormatter),
                        DefaultFormula = contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.DefaultFormula),
                        DefaultValue = contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.DefaultValue),
                        Description = contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.Description),
                        Direction = contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.Direction),
                        EnforceUniqueValues = contentPropertyElement.GetElementValueAsBool(XmlNames.EnforceUniqueValues) ?? false,
                        EntityPropertyName =
                            contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.EntityPropertyName),
                        Filterable = contentPropertyElement.GetElementValueAsBool(XmlNames.Filterable) ?? true,
                        FromBaseType = contentPropertyElement.GetElementValueAsBool(XmlNames.FromBaseType) ?? false,
                        Group = contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.Group),
                        Hidden = contentPropertyElement.GetElementValueAsBool(XmlNames.Hidden) ?? false,
                        Id = contentPropertyElement.GetElementValueAsGuid(XmlNames.Id) ?? Guid.Empty,
                        Indexed = contentPropertyElement.GetElementValueAsBool(XmlNames.Indexed) ?? false,
                        JSLink = contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.JSLink),
                        PinnedToFiltersPane = contentPropertyElement.GetElementValueAsBool(XmlNames.PinnedToFiltersPane) ?? false,
                        ReadOnlyField = contentPropertyElement.GetElementValueAsBool(XmlNames.ReadOnlyField) ?? false,
                        Required = contentPropertyElement.GetElementValueAsBool(XmlNames.Required) ?? false,
                        SchemaXml =
                            ParseSchemaXmlOrNull(contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.SchemaXml)),
                        Scope = contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.Scope),
                        Sealed = contentPropertyElement.GetElementValueAsBool(XmlNames.Sealed) ?? false,
                        ShowInFiltersPane = contentPropertyElement.GetElementValueAsInt(XmlNames.ShowInFiltersPane) ?? 0,
                        Sortable = contentPropertyElement.GetElementValueAsBool(XmlNames.Sortable) ?? true,
                        StaticName = contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.StaticName),
                        Title = contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.Title),
                        FieldTypeKind = contentPropertyElement.GetElementValueAsInt(XmlNames.FieldTypeKind) ?? 0,
                        TypeAsString = contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.TypeAsString),
                        TypeDisplayName = contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.TypeDisplayName),
                        TypeShortDescription =
                            contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.TypeShortDescription),
                        ValidationFormula = contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.ValidationFormula),
                        ValidationMessage = contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.ValidationMessage),
                        DisplayFormat = contentPropertyElement.GetElementValueAsInt(XmlNames.DisplayFormat) ?? -1,
                        MaximumValue =
                            contentPropertyElement.GetElementValueAsDouble(XmlNames.MaximumValue) ?? double.MaxValue,
                        MinimumValue =
                            contentPropertyElement.GetElementValueAsDouble(XmlNames.MinimumValue) ?? double.MinValue,
                        ShowAsPercentage = contentPropertyElement.GetElementValueAsBool(XmlNames.ShowAsPercentage) ?? false,
                        AllowMultipleValues = contentPropertyElement.GetElementValueAsBool(XmlNames.AllowMultipleValues) ?? false,
                        DependentLookupInternalNames =
                            contentPropertyElement.GetElementAsStringCollection(XmlNames.DependentLookupInternalNames),
                        IsDependentLookup = contentPropertyElement.GetElementValueAsBool(XmlNames.IsDependentLookup) ?? false,
                        IsRelationship = contentPropertyElement.GetElementValueAsBool(XmlNames.IsRelationship) ?? false,
                        LookupField = contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.LookupField),
                        LookupList = contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.LookupList),
                        LookupWebId = contentPropertyElement.GetElementValueAsGuid(XmlNames.LookupWebId) ?? Guid.Empty,
                        PrimaryFieldId = contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.PrimaryFieldId),
                        RelationshipDeleteBehavior =
                            contentPropertyElement.GetElementValueAsInt(XmlNames.RelationshipDeleteBehavior) ?? 0,
                        UnlimitedLengthInDocumentLibrary =
                            contentPropertyElement.GetElementValueAsBool(XmlNames.UnlimitedLengthInDocumentLibrary) ?? true,
                        AllowDisplay = contentPropertyElement.GetElementValueAsBool(XmlNames.AllowDisplay) ?? true,
                        Presence = contentPropertyElement.GetElementValueAsBool(XmlNames.Presence) ?? true,
                        SelectionGroup = contentPropertyElement.GetElementValueAsInt(XmlNames.SelectionGroup) ?? 0,
                        SelectionMode = contentPropertyElement.GetElementValueAsInt(XmlNames.SelectionMode) ?? 1,
                        MaxLength = contentPropertyElement.GetElementValueAsInt(XmlNames.MaxLength) ?? 255,
                        FillInChoice = contentPropertyElement.GetElementValueAsBool(XmlNames.FillInChoice) ?? false,
                        Mappings = contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.Mappings),
                        Choices = contentPropertyElement.GetElementAsStringCollection(XmlNames.Choices),
                        EditFormat = contentPropertyElement.GetElementValueAsInt(XmlNames.EditFormat) ?? 0,
                        AllowHyperlink = contentPropertyElement.GetElementValueAsBool(XmlNames.AllowHyperlink) ?? false,
                        AppendOnly = contentPropertyElement.GetElementValueAsBool(XmlNames.AppendOnly) ?? false,
                        NumberOfLines = contentPropertyElement.GetElementValueAsInt(XmlNames.NumberOfLines) ?? 6,
                        RestrictedMode = contentPropertyElement.GetElementValueAsBool(XmlNames.RestrictedMode) ?? true,
                        RichText = contentPropertyElement.GetElementValueAsBool(XmlNames.RichText) ?? false,
                        WikiLinking = contentPropertyElement.GetElementValueAsBool(XmlNames.WikiLinking) ?? false,
                        EnableLookup = contentPropertyElement.GetElementValueAsBool(XmlNames.EnableLookup) ?? false,
                        AnchorId = contentPropertyElement.GetElementValueAsGuid(XmlNames.AnchorId) ?? Guid.Empty,
                        CreateValuesInEditForm = contentPropertyElement.GetElementValueAsBool(XmlNames.CreateValuesInEditForm) ?? false,
                        IsAnchorValid = contentPropertyElement.GetElementValueAsBool(XmlNames.IsAnchorValid) ?? true,
                        IsKeyword = contentPropertyElement.GetElementValueAsBool(XmlNames.IsKeyword) ?? false,
                        IsPathRendered = contentPropertyElement.GetElementValueAsBool(XmlNames.IsPathRendered) ?? false,
                        IsTermSetValid = contentPropertyElement.GetElementValueAsBool(XmlNames.IsTermSetValid) ?? true,
                        Open = contentPropertyElement.GetElementValueAsBool(XmlNames.Open) ?? false,
                        SspId = contentPropertyElement.GetElementValueAsGuid(XmlNames.SspId) ?? Guid.Empty,
                        TargetTemplate = contentPropertyElement.GetElementAsStringWithNullCheck(XmlNames.TargetTemplate),
                        TermSetId = contentPropertyElement.GetElementValueAsGuid(XmlNames.TermSetId) ?? Guid.Empty,
                        TextField = contentPropertyElement.GetElementValueAsGuid(XmlNames.TextField) ?? Guid.Empty,
                        UserCreated = contentPropertyElement.GetElementValueAsBool(XmlNames.UserCreated) ?? false
                    };

                // Has to come after the initializer because it reads FieldTypeKind. When the
                // property was missing, the value converted is the fallback 0.
                field.FieldType = field.FieldTypeKind.SafeToEnumValue<SharePointFieldType>();

                return field;
            }

            /// <summary>
            /// Builds a field only from the entry's SchemaXml text and its Atom id. The other
            /// property elements in the entry are not read, so values such as
            /// DependentLookupInternalNames or ClientSideComponentId stay at their defaults.
            /// </summary>
            public static FieldInformation CreateFieldInformationByEntrySchemaElement(XElement entryElement)
            {
                if (entryElement == null)
                {
                    throw new ArgumentNullException(nameof(entryElement));
                }

                // These names equal the XmlNames ones, so the same Atom entry shape is accepted as
                // by CreateFieldInformation.
                XElement contentPropertiesElement = entryElement.Element(XmlSchemaNames.Content)?.Element(XmlSchemaNames.Properties);
                if (contentPropertiesElement == null)
                {
                    throw new MalformedXmlException("FieldInformation.RestXmlFactory: Can't find entry.content.properties", entryElement);
                }

                // Unlike the REST path, a missing SchemaXml element throws MalformedXmlException
                // here. The element's text is then parsed, so empty or malformed text makes
                // XElement.Parse throw XmlException.
                XElement schemaXmlElement = XElement.Parse((contentPropertiesElement.Element(XmlSchemaNames.SchemaXml) ?? throw new MalformedXmlException("FieldInformation.RestXmlFactory: Can't find entry.content.properties.SchemaXml", entryElement))
                    .Value);

                // XmlNames.RestId and XmlSchemaNames.RestId are the same Atom name, so either
                // would work here.
                string objectRestId = entryElement.GetElementAsStringWithNullCheck(XmlNames.RestId);

                return CreateFieldInformationByFieldSchemaElement(schemaXmlElement, objectRestId);
            }

            /// <summary>
            /// Reads a Field schema element, mostly from its attributes, plus the child elements
            /// Default, DefaultFormula and CHOICES. objectRestUrl is only passed through to
            /// ObjectRestUrl.
            /// </summary>
            public static FieldInformation CreateFieldInformationByFieldSchemaElement(XElement fieldElement,
                string objectRestUrl = null)
            {
                if (fieldElement == null)
                {
                    throw new ArgumentNullException(nameof(fieldElement));
                }

                // Name serves three roles: it is the internal name, the source of
                // EntityPropertyName, and the Title fallback. A missing attribute gives an empty
                // string, so StartsWith below never sees null.
                string name = fieldElement.GetAttributeValueAsString(XmlSchemaNames.Name) ?? "";
                // True only when SourceID equals the SharePoint source string, compared
                // case-insensitively with the current culture. A missing SourceID becomes "" and
                // gives false. When true, CanBeDeleted falls back to false and LookupWebId is
                // forced to Guid.Empty.
                bool isDocumentRecordsListItemEntityTypeName =
                    (fieldElement.GetAttributeValueAsString(XmlSchemaNames.SourceId) ?? "").Equals(
                        XmlSchemaNames.SourceIdSharePoint, StringComparison.CurrentCultureIgnoreCase);
                // Several fallbacks differ from the REST path: Filterable defaults to false here,
                // and Title falls back to Name, so <Field Name="Code"/> gets Title "Code".
                // CanBeDeleted is not a fixed fallback either: with no AllowDeletion attribute and
                // no SourceID it is true, and with a matching SourceID it is false. AllowDisplay
                // and PinnedToFiltersPane are not read, so they stay false.
                var field =
                    new FieldInformation(name)
                    {
                        ObjectRestUrl = objectRestUrl,
                        AutoIndexed = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.AutoIndexed) ?? false,
                        CanBeDeleted = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.AllowDeletion) ??
                            !isDocumentRecordsListItemEntityTypeName,
                        DefaultFormula = fieldElement.GetElementAsStringWithNullCheck(XmlSchemaNames.DefaultFormula),
                        DefaultValue = fieldElement.GetElementAsStringWithNullCheck(XmlSchemaNames.Default),
                        Description = fieldElement.GetAttributeValueAsString(XmlSchemaNames.Description),
                        Direction = fieldElement.GetAttributeValueAsString(XmlSchemaNames.Direction),
                        EnforceUniqueValues = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.EnforceUniqueValues) ?? false,
                        EntityPropertyName = name.StartsWith("_")
                            ? XmlSchemaNames.OData_ + name
                            : name,
                        Filterable = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.Filterable) ?? false,
                        FromBaseType = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.FromBaseType) ?? false,
                        Group = fieldElement.GetAttributeValueAsString(XmlSchemaNames.Group),
                        Hidden = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.Hidden) ?? false,
                        Id = fieldElement.GetAttributeValueAsGuid(XmlSchemaNames.Id) ?? Guid.Empty,
                        Indexed = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.Indexed) ?? false,
                        JSLink = fieldElement.GetAttributeValueAsString(XmlSchemaNames.JSLink),
                        ReadOnlyField = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.ReadOnlyField) ?? false,
                        Required = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.Required) ?? false,
                        SchemaXml = fieldElement,
                        Sealed = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.Sealed) ?? false,
                        Sortable = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.Sortable) ?? true,
                        StaticName = fieldElement.GetAttributeValueAsString(XmlSchemaNames.StaticName),
                        Title = fieldElement.GetAttributeValueAsString(XmlSchemaNames.Title) ?? name,
                        FieldTypeKind =
                            (int) fieldElement.GetAttributeValueAsEnum(XmlSchemaNames.FieldTypeKind,
                                FieldKindInformationEnum.Invalid),
                        TypeAsString = fieldElement.GetAttributeValueAsString(XmlSchemaNames.FieldTypeKind),
                        DisplayFormat = GetDisplayFormatValue(fieldElement),
                        MaximumValue =
                            fieldElement.GetAttributeValueAsDouble(XmlSchemaNames.MaximumValue) ?? double.MaxValue,
                        MinimumValue =
                            fieldElement.GetAttributeValueAsDouble(XmlSchemaNames.MinimumValue) ?? double.MinValue,
                        ShowAsPercentage = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.ShowAsPercentage) ?? false,
                        AllowMultipleValues = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.AllowMultipleValues) ?? false,
                        LookupField = fieldElement.GetAttributeValueAsString(XmlSchemaNames.LookupField),
                        LookupList = fieldElement.GetAttributeValueAsString(XmlSchemaNames.LookupList),
                        LookupWebId =
                            !isDocumentRecordsListItemEntityTypeName
                                ? fieldElement.GetAttributeValueAsGuid(XmlSchemaNames.LookupWebId) ?? Guid.Empty
                                : Guid.Empty,
                        PrimaryFieldId = fieldElement.GetAttributeValueAsString(XmlSchemaNames.PrimaryFieldId),
                        RelationshipDeleteBehavior =
                            (int)
                            fieldElement.GetAttributeValueAsEnum(XmlSchemaNames.RelationshipDeleteBehavior,
                                FieldRelationshipDeleteBehavior.None),
                        UnlimitedLengthInDocumentLibrary =
                            fieldElement.GetAttributeValueAsBool(XmlSchemaNames.UnlimitedLengthInDocumentLibrary) ?? true,
                        Presence = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.Presence) ?? true,
                        SelectionMode =
                            (int) fieldElement.GetAttributeValueAsEnum(XmlSchemaNames.SelectionMode,
                                FieldUserSelectionMode.PeopleAndGroups),
                        MaxLength = fieldElement.GetAttributeValueAsInt(XmlSchemaNames.MaxLength) ?? 255,
                        FillInChoice = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.FillInChoice) ?? false,
                        Choices =
                            fieldElement.Element(XmlSchemaNames.Choices) != null
                                ? fieldElement.GetElementAsStringCollection(XmlSchemaNames.Choices,
                                    XmlSchemaNames.Choice)
                                : null,
                        AllowHyperlink = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.AllowHyperlink) ?? false,
                        AppendOnly = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.AppendOnly) ?? false,
                        NumberOfLines = fieldElement.GetAttributeValueAsInt(XmlSchemaNames.NumberOfLines) ?? 6,
                        RestrictedMode = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.RestrictedMode) ?? true,
                        RichText = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.RichText) ?? false,
                        WikiLinking = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.WikiLinking) ?? false,
                        EnableLookup = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.EnableLookup) ?? false,
                        ShowInNewForm = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.ShowInNewForm) ?? true,
                        ShowInEditForm = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.ShowInEditForm) ?? true,
                        ShowInDisplayForm = fieldElement.GetAttributeValueAsBool(XmlSchemaNames.ShowInDisplayForm) ?? true
                    };

                // SchemaXml on the result is the passed element itself, not a copy.
                return field;
            }

            /// <summary>
            /// Null, empty or whitespace text yields null, which the REST path accepts. Any other
            /// text must be well-formed XML, or XElement.Parse throws XmlException out of
            /// CreateFieldInformation.
            /// </summary>
            private static XElement ParseSchemaXmlOrNull(string schemaXml)
            {
                return string.IsNullOrWhiteSpace(schemaXml) ? null : XElement.Parse(schemaXml);
            }

            /// <summary>
            /// Reads the Type attribute again to decide which enum the Format attribute is parsed
            /// into, since the same Format text means different things per field kind. Each kind
            /// has its own fallback when Format is absent.
            /// </summary>
            private static int GetDisplayFormatValue(XElement schemaXmlElement)
            {
                var fieldType = schemaXmlElement.GetAttributeValueAsEnum(XmlSchemaNames.FieldTypeKind, FieldKindInformationEnum.Invalid);
                // A missing or unparsable Type comes back as Invalid, and that gives -1, the same
                // no-format value the REST factory uses.
                if (fieldType == FieldKindInformationEnum.Invalid)
                {
                    return -1;
                }

                switch (fieldType)
                {
                    // A DateTime field without Format yields FieldDateTimeFieldFormatType.DateTime
                    // cast to int.
                    case FieldKindInformationEnum.DateTime:
                        return (int)schemaXmlElement.GetAttributeValueAsEnum(XmlSchemaNames.Format, FieldDateTimeFieldFormatType.DateTime);
                    // A Number field without Format yields FieldNumberFormatTypes.Automatic cast
                    // to int.
                    case FieldKindInformationEnum.Number:
                        return (int)schemaXmlElement.GetAttributeValueAsEnum(XmlSchemaNames.Format, FieldNumberFormatTypes.Automatic);
                    // A URL field without Format yields FieldUrlFieldFormatType.Hyperlink cast to
                    // int.
                    case FieldKindInformationEnum.URL:
                        return (int)schemaXmlElement.GetAttributeValueAsEnum(XmlSchemaNames.Format, FieldUrlFieldFormatType.Hyperlink);
                    // A Choice field without Format yields FieldChoiceFormatType.Dropdown cast to
                    // int.
                    case FieldKindInformationEnum.Choice:
                        return (int)schemaXmlElement.GetAttributeValueAsEnum(XmlSchemaNames.Format, FieldChoiceFormatType.Dropdown);
                    // Any other kind, for example Type="Text", has no display format and gets -1.
                    default:
                        return -1;
                }
            }

            /// <summary>
            /// Names for the schema path. The Atom wrappers repeat XmlNames, while field settings
            /// are names without a namespace, matching the Field element's attributes. Many differ
            /// from the property they fill, such as Dir, ID, ReadOnly, DisplayName, Type, Mult,
            /// ShowField, List, WebId, FieldRef, UserSelectionMode, Max, Min, Percentage and
            /// NumLines.
            /// </summary>
            internal static class XmlSchemaNames
            {
                [NotNull]
                public static readonly XNamespace RootNameSpace = "http://www.w3.org/2005/Atom";

                [NotNull]
                public static readonly XNamespace MetadataNameSpace =
                    "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";

                [NotNull]
                public static readonly XNamespace PropertyNameSpace =
                    "http://schemas.microsoft.com/ado/2007/08/dataservices";

                /// <summary>
                /// Compared against the SourceID attribute to set
                /// isDocumentRecordsListItemEntityTypeName.
                /// </summary>
                [NotNull] public static readonly string SourceIdSharePoint = "http://schemas.microsoft.com/sharepoint/v3";

                /// <summary>
                /// Prefix added to EntityPropertyName when Name begins with an underscore.
                /// </summary>
                [NotNull] public static readonly string OData_ = "OData_";

                [NotNull] public static readonly XName Entry = RootNameSpace + "entry";
                [NotNull] public static readonly XName RestId = RootNameSpace + "id";
                [NotNull] public static readonly XName Content = RootNameSpace + "content";
                [NotNull] public static readonly XName Properties = MetadataNameSpace + "properties";

                /// <summary>
                /// XName.Get with a bare local name gives a name in no namespace, which is what
                /// unprefixed XML attributes carry. Giving these a namespace would make every
                /// attribute lookup miss.
                /// </summary>
                [NotNull] public static readonly XName AutoIndexed = XName.Get("AutoIndexed");
                [NotNull] public static readonly XName AllowDeletion = XName.Get("AllowDeletion");

                [NotNull]
                public static readonly XName ClientSideComponentId = XName.Get("ClientSideComponentId");

                [NotNull] public static readonly XName ClientSideComponentProperties =
                    XName.Get("ClientSideComponentProperties");

                [NotNull] public static readonly XName CustomFormatter = XName.Get("CustomFormatter");
                [NotNull] public static readonly XName DefaultFormula = XName.Get("DefaultFormula");
                [NotNull] public static readonly XName Default = XName.Get("Default");

                [NotNull] public static readonly XName Description = XName.Get("Description");
                [NotNull] public static readonly XName Direction = XName.Get("Dir");
                [NotNull] public static readonly XName EnforceUniqueValues = XName.Get("EnforceUniqueValues");
                [NotNull] public static readonly XName EntityPropertyName = XName.Get("EntityPropertyName");
                [NotNull] public static readonly XName Filterable = XName.Get("Filterable");

                [NotNull] public static readonly XName FromBaseType = XName.Get("FromBaseType");
                [NotNull] public static readonly XName Group = XName.Get("Group");
                [NotNull] public static readonly XName Hidden = XName.Get("Hidden");
                [NotNull] public static readonly XName Id = XName.Get("ID");
                [NotNull] public static readonly XName Indexed = XName.Get("Indexed");
                [NotNull] public static readonly XName InternalName = XName.Get("InternalName");
                [NotNull] public static readonly XName Name = XName.Get("Name");
                [NotNull] public static readonly XName SourceId = XName.Get("SourceID");
                [NotNull] public static readonly XName JSLink = XName.Get("JSLink");
                [NotNull] public static readonly XName PinnedToFiltersPane = XName.Get("PinnedToFiltersPane");
                [NotNull] public static readonly XName ReadOnlyField = XName.Get("ReadOnly");
                [NotNull] public static readonly XName Required = XName.Get("Required");
                /// <summary>
                /// Unlike its neighbours, this is a REST property element inside
                /// entry/content/properties, so it needs the dataservices namespace.
                /// </summary>
                [NotNull] public static readonly XName SchemaXml = PropertyNameSpace + "SchemaXml";
                [NotNull] public static readonly XName Scope = XName.Get("Scope");
                [NotNull] public static readonly XName Sealed = XName.Get("Sealed");
                [NotNull] public static readonly XName ShowInFiltersPane = XName.Get("ShowInFiltersPane");
                [NotNull] public static readonly XName Sortable = XName.Get("Sortable");
                [NotNull] public static readonly XName StaticName = XName.Get("StaticName");
                /// <summary>
                /// The schema's DisplayName attribute fills Title.
                /// </summary>
                [NotNull] public static readonly XName Title = XName.Get("DisplayName");
                /// <summary>
                /// The Type attribute feeds FieldTypeKind, TypeAsString and the kind switch in
                /// GetDisplayFormatValue.
                /// </summary>
                [NotNull] public static readonly XName FieldTypeKind = XName.Get("Type");
                /// <summary>
                /// Read only by GetDisplayFormatValue, where its meaning depends on the field kind.
                /// </summary>
                [NotNull] public static readonly XName Format = XName.Get("Format");
                [NotNull] public static readonly XName TypeAsString = XName.Get("TypeAsString");
                [NotNull] public static readonly XName TypeDisplayName = XName.Get("TypeDisplayName");
                [NotNull] public static readonly XName TypeShortDescription = XName.Get("TypeShortDescription");
                [NotNull] public static readonly XName ValidationFormula = XName.Get("ValidationFormula");
                [NotNull] public static readonly XName ValidationMessage = XName.Get("ValidationMessage");
                /// <summary>
                /// The Mult attribute fills AllowMultipleValues.
                /// </summary>
                [NotNull] public static readonly XName AllowMultipleValues = XName.Get("Mult");

                [NotNull]
                public static readonly XName DependentLookupInternalNames = XName.Get("DependentLookupInternalNames");

                [NotNull] public static readonly XName IsDependentLookup = XName.Get("IsDependentLookup");
                [NotNull] public static readonly XName IsRelationship = XName.Get("IsRelationship");
                /// <summary>
                /// ShowField fills LookupField, List fills LookupList, and WebId fills LookupWebId
                /// unless the SourceID check forces it empty.
                /// </summary>
                [NotNull] public static readonly XName LookupField = XName.Get("ShowField");
                [NotNull] public static readonly XName LookupList = XName.Get("List");
                [NotNull] public static readonly XName LookupWebId = XName.Get("WebId");
                /// <summary>
                /// The FieldRef attribute fills PrimaryFieldId as plain text.
                /// </summary>
                [NotNull] public static readonly XName PrimaryFieldId = XName.Get("FieldRef");

                [NotNull]
                public static readonly XName RelationshipDeleteBehavior = XName.Get("RelationshipDeleteBehavior");

                [NotNull]
                public static readonly XName UnlimitedLengthInDocumentLibrary =
                    XName.Get("UnlimitedLengthInDocumentLibrary");

                [NotNull] public static readonly XName AllowDisplay = XName.Get("AllowDisplay");
                [NotNull] public static readonly XName Presence = XName.Get("Presence");
                [NotNull] public static readonly XName SelectionGroup = XName.Get("SelectionGroup");
                /// <summary>
                /// Parsed into FieldUserSelectionMode with PeopleAndGroups as fallback, then stored
                /// as an int.
                /// </summary>
                [NotNull] public static readonly XName SelectionMode = XName.Get("UserSelectionMode");
                [NotNull] public static readonly XName MaxLength = XName.Get("MaxLength");
                [NotNull] public static readonly XName DisplayFormat = XName.Get("DisplayFormat");
                /// <summary>
                /// Max and Min are read as doubles into MaximumValue and MinimumValue.
                /// </summary>
                [NotNull] public static readonly XName MaximumValue = XName.Get("Max");
                [NotNull] public static readonly XName MinimumValue = XName.Get("Min");
                [NotNull] public static readonly XName ShowAsPercentage = XName.Get("Percentage");
                [NotNull] public static readonly XName FillInChoice = XName.Get("FillInChoice");
                [NotNull] public static readonly XName Mappings = XName.Get("Mappings");
                /// <summary>
                /// XML names are case-sensitive, so only upper-case CHOICES and CHOICE elements are
                /// found; a lower-case choices element would leave Choices null.
                /// </summary>
                [NotNull] public static readonly XName Choices = XName.Get("CHOICES");
                [NotNull] public static readonly XName Choice = XName.Get("CHOICE");
                [NotNull] public static readonly XName EditFormat = XName.Get("EditFormat");
                [NotNull] public static readonly XName AllowHyperlink = XName.Get("AllowHyperlink");
                [NotNull] public static readonly XName AppendOnly = XName.Get("AppendOnly");
                /// <summary>
                /// NumLines fills NumberOfLines, with 6 as fallback when absent.
                /// </summary>
                [NotNull] public static readonly XName NumberOfLines = XName.Get("NumLines");
                [NotNull] public static readonly XName RestrictedMode = XName.Get("RestrictedMode");
                [NotNull] public static readonly XName RichText = XName.Get("RichText");
                [NotNull] public static readonly XName WikiLinking = XName.Get("WikiLinking");
                [NotNull] public static readonly XName EnableLookup = XName.Get("EnableLookup");
                [NotNull] public static readonly XName AnchorId = XName.Get("AnchorId");
                [NotNull] public static readonly XName CreateValuesInEditForm = XName.Get("CreateValuesInEditForm");
                [NotNull] public static readonly XName IsAnchorValid = XName.Get("IsAnchorValid");
                [NotNull] public static readonly XName IsKeyword = XName.Get("IsKeyword");
                [NotNull] public static readonly XName IsPathRendered = XName.Get("IsPathRendered");
                [NotNull] public static readonly XName IsTermSetValid = XName.Get("IsTermSetValid");
                [NotNull] public static readonly XName Open = XName.Get("Open");
                [NotNull] public static readonly XName SspId = XName.Get("SspId");
                [NotNull] public static readonly XName TargetTemplate = XName.Get("TargetTemplate");
                [NotNull] public static readonly XName TermSetId = XName.Get("TermSetId");
                [NotNull] public static readonly XName TextField = XName.Get("TextField");
                [NotNull] public static readonly XName UserCreated = XName.Get("UserCreated");
                [NotNull] public static readonly XName ShowInNewForm = XName.Get("ShowInNewForm");
                [NotNull] public static readonly XName ShowInDisplayForm = XName.Get("ShowInDisplayForm");
                [NotNull] public static readonly XName ShowInEditForm = XName.Get("ShowInEditForm");
            }
        }
    }
}
