/*
 * Describes one SharePoint list field as a flat set of read-only properties. The general members
 * that apply to every field come first. Groups of settings for particular kinds of field follow,
 * such as number range, lookup, user selection, text, choice and term set settings. Every
 * implementation must supply all of them, so check the field type before relying on a
 * kind-specific member.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.SharePoint.Abstractions.Model
{
    /// <summary>
    /// A SharePoint list field
    /// </summary>
    [PublicAPI]
    public interface IField
    {
        bool AutoIndexed { get; }
        bool CanBeDeleted { get; }
        Guid ClientSideComponentId { get; }
        string ClientSideComponentProperties { get; }
        string CustomFormatter { get; }
        string DefaultFormula { get; }
        string DefaultValue { get; }
        string Description { get; }
        string Direction { get; }
        bool EnforceUniqueValues { get; }
        string EntityPropertyName { get; }
        bool Filterable { get; }
        bool FromBaseType { get; }
        string Group { get; }
        bool Hidden { get; }
        Guid Id { get; }
        bool Indexed { get; }
        [NotNull] string InternalName { get; }
        string JSLink { get; }
        bool PinnedToFiltersPane { get; }
        bool ReadOnlyField { get; }
        bool Required { get; }
        /// <summary>
        /// The schema is typed as an XElement rather than a string, so callers can query its
        /// attributes with LINQ to XML.
        /// </summary>
        XElement SchemaXml { get; }
        string Scope { get; }
        bool Sealed { get; }
        int ShowInFiltersPane { get; }
        bool Sortable { get; }
        string StaticName { get; }
        string Title { get; }

        /// <summary>
        /// The kind appears twice: as a raw int here and as a SharePointFieldType below, whose
        /// members carry explicit numbers such as Text = 2 and Lookup = 7.
        /// </summary>
        int FieldTypeKind { get; }

        SharePointFieldType FieldType { get; }

        string TypeAsString { get; }
        string TypeDisplayName { get; }
        string TypeShortDescription { get; }

        string ValidationFormula { get; }

        string ValidationMessage { get; }

        int DisplayFormat { get; }

        /// <summary>
        /// The range bounds are doubles, so one pair of members holds both integer and decimal
        /// limits.
        /// </summary>
        double MaximumValue { get; }
        double MinimumValue { get; }
        bool ShowAsPercentage { get; }

        bool AllowMultipleValues { get; }

        /// <summary>
        /// The lookup members name the target list, field and web, and list the dependent lookups
        /// by internal name.
        /// </summary>
        IReadOnlyList<string> DependentLookupInternalNames { get; }
        bool IsDependentLookup { get; }
        bool IsRelationship { get; }
        string LookupField { get; }
        string LookupList { get; }
        Guid LookupWebId { get; }
        string PrimaryFieldId { get; }
        int RelationshipDeleteBehavior { get; }
        bool UnlimitedLengthInDocumentLibrary { get; }

        bool AllowDisplay { get; }

        bool Presence { get; }
        int SelectionGroup { get; }
        int SelectionMode { get; }

        int MaxLength { get; }

        bool FillInChoice { get; }

        string Mappings { get; }

        /// <summary>
        /// These are the allowed values of a choice field, and FillInChoice above reports whether
        /// other values may be entered.
        /// </summary>
        IReadOnlyList<string> Choices { get; }

        int EditFormat { get; }
        bool AllowHyperlink { get; }
        bool AppendOnly { get; }
        int NumberOfLines { get; }
        bool RestrictedMode { get; }
        bool RichText { get; }
        bool WikiLinking { get; }

        bool EnableLookup { get; }

        /// <summary>
        /// The remaining members describe term set fields, with the anchor, SspId, term set and
        /// text field each identified by Guid.
        /// </summary>
        Guid AnchorId { get; }

        bool CreateValuesInEditForm { get; }
        bool IsAnchorValid { get; }
        bool IsKeyword { get; }
        bool IsPathRendered { get; }
        bool IsTermSetValid { get; }
        bool Open { get; }
        Guid SspId { get; }
        string TargetTemplate { get; }
        Guid TermSetId { get; }
        Guid TextField { get; }
        bool UserCreated { get; }
    }
}
