using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Cytefen.Model.Enums;

namespace Cytefen.Model.Information
{
    using JetBrains.Annotations;
   

    /// <summary>
    /// Read-only view of one field. Members whose summaries name a field kind (Lookup, Note,
    /// Taxonomy and so on) apply to that kind.
    /// </summary>
    [PublicAPI]
    public interface IFieldInformation
    {
        /// <summary>
        /// Reported separately from Indexed below; read each on its own.
        /// </summary>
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
        /// <summary>
        /// Id is a Guid. InternalName, StaticName and Title are separate strings and need not
        /// match.
        /// </summary>
        Guid Id { get; }
        bool Indexed { get; }
        /// <summary>
        /// Only InternalName is annotated NotNull. Other string members carry no such guarantee.
        /// </summary>
        [NotNull]
        string InternalName { get; }
        /// <summary>
        /// Available values depend on the type of SharePoint view.
        /// </summary>
        string JSLink { get; }
        /// <summary>
        /// A bool, while ShowInFiltersPane below is an int.
        /// </summary>
        bool PinnedToFiltersPane { get; }
        bool ReadOnlyField { get; }
        bool Required { get; }
        /// <summary>
        /// The schema comes pre-parsed as an XElement, so callers read attributes without parsing
        /// text.
        /// </summary>
        XElement SchemaXml { get; }
        string Scope { get; }
        bool Sealed { get; }
        int ShowInFiltersPane { get; }
        bool Sortable { get; }
        string StaticName { get; }
        string Title { get; }
        /// <summary>
        /// 0: Invalid, 1: Integer, 2: Text (Single Line/Multiple lines), 3: Note, 4: DateTime, 5: Counter, 6: Choice, 7: Lookup, 8: Boolean, 9: Number, 10: Currency, 11: URL, 12: Computed, 13: Threading, 14: Guid, 15: MultiChoice, 16: GridChoice, 17: Calculated, 18: File, 19: Attachments, 20: User, 
        ///  21: Recurrence, 22: CrossProjectLink, 23: ModStat, 24: Error, 25: ContentTypeId, 26: PageSeparator, 27: ThreadIndex, 28: WorkflowStatus, 29: AllDayEvent, 30: WorkflowEventType
        ///  HyperLink, Custom, and Image are also available for use.
        /// </summary>
        int FieldTypeKind { get; }

        /// <summary>
        /// May be null if the FieldTypeKind is not covered by the SharePointFieldType (e.g. PageSeparator, ThreadIndex)
        /// </summary>
        [CanBeNull]
        SharePointFieldType FieldType { get; }

        /// <summary>
        /// Text forms of the type, separate from the numeric FieldTypeKind and the possibly null
        /// FieldType.
        /// </summary>
        string TypeAsString { get; }
        string TypeDisplayName { get; }
        string TypeShortDescription { get; }
        string ValidationFormula { get; }
        string ValidationMessage { get; }

        /// <summary>
        /// 0x01 - is share, 0x2 - ???
        /// </summary>
        int DisplayFormat { get; }

        /// <summary>
        /// Number
        /// </summary>
        double MaximumValue { get; }

        /// <summary>
        /// Number
        /// </summary>
        double MinimumValue { get; }

        bool ShowAsPercentage { get; }

        /// <summary>
        /// Choice and Lookup (and Calculated)
        /// </summary>
        bool AllowMultipleValues { get; }

        /// <summary>
        /// Lookup
        /// </summary>
        IReadOnlyList<string> DependentLookupInternalNames { get; }

        bool IsDependentLookup { get; }
        bool IsRelationship { get; }

        /// <summary>
        /// Lookup
        /// </summary>
        string LookupField { get; }

        /// <summary>
        /// Lookup
        /// {d5a99d46-065f-4f82-8050-e10c097af1a3}
        /// </summary>
        string LookupList { get; }

        /// <summary>
        /// Lookup
        /// </summary>
        Guid LookupWebId { get; }

        /// <summary>
        /// PrimaryFieldId is a string, not a Guid like Id. The int below casts to
        /// RelationshipDeleteBehaviorType: 0 None, 1 Cascade, 2 Restrict.
        /// </summary>
        string PrimaryFieldId { get; }

        /// <summary>
        /// Use <see cref="RelationshipDeleteBehaviorType"/> to obtain the relevant enum for this value.
        /// </summary>
        int RelationshipDeleteBehavior { get; }

        bool UnlimitedLengthInDocumentLibrary { get; }

        /// <summary>
        /// Multi-choice field.
        /// </summary>
        bool AllowDisplay { get; }

        /// <summary>
        /// Person field.
        /// </summary>
        bool Presence { get; }

        /// <summary>
        /// User field.
        /// </summary>
        int SelectionGroup { get; }

        /// <summary>
        /// User field.
        /// Lookup field.
        /// </summary>
        int SelectionMode { get; }

        /// <summary>
        /// Text field.
        /// </summary>
        int MaxLength { get; }

        /// <summary>
        /// Choice
        /// </summary>
        bool FillInChoice { get; }

        /// <summary>
        /// Choice
        /// </summary>
        string Mappings { get; }

        /// <summary>
        /// Choice
        /// </summary>
        IReadOnlyList<string> Choices { get; }

        /// <summary>
        /// Enum: PlainText = 1, HTML (With formatting and constraints for publishing) = 6, EnhancedRichText (Rich text with pictures and tables) = 2
        /// </summary>
        int EditFormat { get; }

        /// <summary>
        /// Note
        /// </summary>
        bool AllowHyperlink { get; }

        /// <summary>
        /// Note
        /// </summary>
        bool AppendOnly { get; }

        /// <summary>
        /// Note
        /// </summary>
        int NumberOfLines { get; }

        /// <summary>
        /// Note
        /// </summary>
        bool RestrictedMode { get; }

        /// <summary>
        /// Note
        /// </summary>
        bool RichText { get; }

        /// <summary>
        /// Note
        /// </summary>
        bool WikiLinking { get; }

        /// <summary>
        /// Taxonomy
        /// </summary>
        bool EnableLookup { get; }

        /// <summary>
        /// Taxonomy
        /// </summary>
        Guid AnchorId { get; }

        /// <summary>
        /// Taxonomy
        /// </summary>
        bool CreateValuesInEditForm { get; }

        /// <summary>
        /// Taxonomy
        /// </summary>
        bool IsAnchorValid { get; }

        /// <summary>
        /// Taxonomy
        /// </summary>
        bool IsKeyword { get; }

        /// <summary>
        /// Taxonomy
        /// </summary>
        bool IsPathRendered { get; }

        /// <summary>
        /// Taxonomy
        /// </summary>
        bool IsTermSetValid { get; }

        /// <summary>
        /// Taxonomy
        /// </summary>
        bool Open { get; }

        /// <summary>
        /// Taxonomy
        /// </summary>
        Guid SspId { get; }

        /// <summary>
        /// Taxonomy
        /// </summary>
        string TargetTemplate { get; }

        /// <summary>
        /// Taxonomy
        /// </summary>
        Guid TermSetId { get; }

        /// <summary>
        /// Taxonomy
        /// </summary>
        Guid TextField { get; }

        /// <summary>
        /// Taxonomy
        /// </summary>
        bool UserCreated { get; }
    }
}
