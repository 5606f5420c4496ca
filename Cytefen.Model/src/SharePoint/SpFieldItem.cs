/*
 * Describes one field definition mapped to XML, mostly as attributes, with a few child elements
 * and lists. Most options keep a nullable backing field that is exposed twice: an Internal
 * non-nullable property bound to the XML attribute and hidden from designers and IntelliSense, and
 * a nullable public property ignored by XML, so code can tell an unset option from an explicit
 * one. The Internal getters turn null into false, except the three ShowIn…Form ones, which turn it
 * into true. RelationshipDeleteBehavior is a read-only typed view parsed from its raw attribute
 * string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Cytefen.Model.Enums;

namespace Cytefen.Model.SharePoint
{
    public class SpFieldItem : SpBaseItem
    {
        [XmlAttribute("Description")]
        public string Description { get; set; }

        [XmlAttribute("Group")]
        public string Group { get; set; }

        [XmlAttribute("FieldType")]
        public string FieldType { get; set; }

        /// <summary>
        /// Stays null until assigned. Required and RequiredInternal both read and write this one
        /// field, so there is no second copy to keep in step.
        /// </summary>
        bool? _required;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlAttribute("Required")]
        public bool RequiredInternal
        {
            // An unset value reads as false. XmlSerializer writes a non-nullable bool attribute on
            // every serialization, so a null here goes out as Required="false" and comes back
            // non-null after a round trip.
            get { return _required.GetValueOrDefault(); }
            // The deserializer calls this setter only when the attribute is present, so a missing
            // attribute leaves the field null.
            set { _required = value; }
        }

        /// <summary>
        /// Use this one in code, where null means the definition does not set the option.
        /// </summary>
        [XmlIgnore]
        public bool? Required
        {
            get { return _required; }
            set { _required = value; }
        }

        bool? _hidden;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlAttribute("Hidden")]
        public bool HiddenInternal
        {
            get { return _hidden.GetValueOrDefault(); }
            set { _hidden = value; }
        }

        [XmlIgnore]
        public bool? Hidden
        {
            get { return _hidden; }
            set { _hidden = value; }
        }

        [XmlAttribute("LookupListTitle")]
        public string LookupListTitle { get; set; }

        [XmlAttribute("LookupField")]
        public string LookupField { get; set; }

        bool? _allowMultipleValues;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlAttribute("AllowMultipleValues")]
        public bool AllowMultipleValuesInternal
        {
            get { return _allowMultipleValues.GetValueOrDefault(); }
            set { _allowMultipleValues = value; }
        }

        [XmlIgnore]
        public bool? AllowMultipleValues
        {
            get { return _allowMultipleValues; }
            set { _allowMultipleValues = value; }
        }

        bool? _unique;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlAttribute("Unique")]
        public bool UniqueInternal
        {
            get { return _unique.GetValueOrDefault(); }
            set { _unique = value; }
        }

        [XmlIgnore]
        public bool? Unique
        {
            get { return _unique; }
            set { _unique = value; }
        }

        bool? _richText;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlAttribute("RichText")]
        public bool RichTextInternal
        {
            get { return _richText.GetValueOrDefault(); }
            set { _richText = value; }
        }

        [XmlIgnore]
        public bool? RichText
        {
            get { return _richText; }
            set { _richText = value; }
        }

        [XmlAttribute("RichTextMode")]
        public string RichTextMode { get; set; }

        [XmlAttribute("DisplayFormat")]
        public string DisplayFormat { get; set; }

        /// <summary>
        /// The same pair pattern applies to an integer: an unset id reads as 0 through
        /// SelectedRootNodeIdInternal and is written as SelectedRootNodeID="0".
        /// </summary>
        int? _selectedRootNodeId;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlAttribute("SelectedRootNodeID")]
        public int SelectedRootNodeIdInternal
        {
            get { return _selectedRootNodeId.GetValueOrDefault(); }
            set { _selectedRootNodeId = value; }
        }

        [XmlIgnore]
        public int? SelectedRootNodeId
        {
            get { return _selectedRootNodeId; }
            set { _selectedRootNodeId = value; }
        }

        /// <summary>
        /// An unset line count turns into 0 in the same way.
        /// </summary>
        int? _numberOfLines;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlAttribute("NumberOfLines")]
        public int NumberOfLinesInternal
        {
            get { return _numberOfLines.GetValueOrDefault(); }
            set { _numberOfLines = value; }
        }

        [XmlIgnore]
        public int? NumberOfLines
        {
            get { return _numberOfLines; }
            set { _numberOfLines = value; }
        }

        /// <summary>
        /// This is a plain bool, so unlike its neighbours it has no unset state: a new item holds
        /// false, and both properties below share this field.
        /// </summary>
        bool _addToDefaultView;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlAttribute("AddToDefaultView")]
        public bool AddToDefaultViewInternal
        {
            get
            {
                return _addToDefaultView;
            }
            set
            {
                _addToDefaultView = value;
            }
        }

        [XmlIgnore]
        public bool AddToDefaultView
        {
            get
            {
                return _addToDefaultView;
            }
            set
            {
                _addToDefaultView = value;
            }
        }

        bool? _addToAllContentTypes;

        /// <summary>
        /// This Internal property has no Browsable or EditorBrowsable attributes, so unlike the
        /// others it shows up in designers and IntelliSense.
        /// </summary>
        [XmlAttribute("AddToAllContentTypes")]
        public bool AddToAllContentTypesInternal
        {
            get { return _addToAllContentTypes.GetValueOrDefault(); }
            set { _addToAllContentTypes = value; }
        }

        [XmlIgnore]
        public bool? AddToAllContentTypes
        {
            get { return _addToAllContentTypes; }
            set { _addToAllContentTypes = value; }
        }

        /// <summary>
        /// The class has no constructor and no initializers, so this list and the other list
        /// properties start null on a new instance and must be checked before adding.
        /// </summary>
        [XmlArray("DependentLookups")]
        [XmlArrayItem("DependentLookup", typeof(SpFieldDependentLookupItem))]
        public List<SpFieldDependentLookupItem> DependentLookups { get; set; }

        [XmlArray("Choices")]
        [XmlArrayItem("Choice", typeof(string))]
        public List<string> Choices { get; set; }

        /// <summary>
        /// FieldRefs holds plain strings, and each one is written as a FieldRef element.
        /// </summary>
        [XmlArray("FieldRefs")]
        [XmlArrayItem("FieldRef", typeof(string))]
        public List<string> FieldRefs { get; set; }

        [XmlAttribute("PrimaryFieldName")]
        public string PrimaryFieldName { get; set; }
        /// <summary>
        /// Holds the attribute text exactly as written. The typed property below only reads it, so
        /// change this string to change the behavior.
        /// </summary>
        [XmlAttribute("RelationshipDeleteBehavior")]
        public string RelationshipDeleteBehaviorInternal { get; set; }

        /// <summary>
        /// Parsing ignores case, so a member name in any casing maps to that member. Empty text
        /// gives null, and text that Enum.Parse rejects is caught and also becomes null instead of
        /// an exception. Enum.Parse also accepts numeric text, so a digit string yields a value
        /// even when no named member has that number.
        /// </summary>
        [XmlIgnore]
        public RelationshipDeleteBehaviorType? RelationshipDeleteBehavior
        {
            get
            {
                if (string.IsNullOrEmpty(RelationshipDeleteBehaviorInternal))
                    return null;
                try
                {
                    return (RelationshipDeleteBehaviorType)Enum.Parse(typeof(RelationshipDeleteBehaviorType), RelationshipDeleteBehaviorInternal, true);
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// DefaultValue, DefaultFormula and Formula are written as child elements, not as
        /// attributes.
        /// </summary>
        [XmlElement("DefaultValue")]
        public string DefaultValue { get; set; }

        bool? _allowFillInValues;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlAttribute("AllowFillInValues")]
        public bool AllowFillInValuesInternal
        {
            get { return _allowFillInValues.GetValueOrDefault(); }
            set { _allowFillInValues = value; }
        }

        [XmlIgnore]
        public bool? AllowFillInValues
        {
            get { return _allowFillInValues; }
            set { _allowFillInValues = value; }
        }

        [XmlElement("DefaultFormula")]
        public string DefaultFormula { get; set; }

        [XmlElement("Formula")]
        public string Formula { get; set; }

        /// <summary>
        /// TypeAsString and ResultType are free strings and are not checked against any enum here.
        /// </summary>
        [XmlAttribute("TypeAsString")]
        public string TypeAsString { get; set; }

        [XmlAttribute("ResultType")]
        public string ResultType { get; set; }

        [XmlAttribute("JSLink")]
        public string JSLink { get; set; }

        bool? _showInEditForm;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlAttribute("ShowInEditForm")]
        public bool ShowInEditFormInternal
        {
            // An unset value reads as true here, so the field counts as shown on the edit form and
            // is serialized as ShowInEditForm="true".
            get { return _showInEditForm.GetValueOrDefault(true); }
            set { _showInEditForm = value; }
        }

        [XmlIgnore]
        public bool? ShowInEditForm
        {
            get { return _showInEditForm; }
            set { _showInEditForm = value; }
        }

        bool? _showInNewForm;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlAttribute("ShowInNewForm")]
        public bool ShowInNewFormInternal
        {
            get { return _showInNewForm.GetValueOrDefault(true); }
            set { _showInNewForm = value; }
        }

        [XmlIgnore]
        public bool? ShowInNewForm
        {
            get { return _showInNewForm; }
            set { _showInNewForm = value; }
        }

        /// <summary>
        /// This is a plain bool with no nullable twin, so it is always written as an attribute.
        /// </summary>
        [XmlAttribute("IsSiteCollectionGroup")]
        public bool IsSiteCollectionGroup { get; set; }

        [XmlAttribute("TermGroup")]
        public string TermGroup { get; set; }
        [XmlAttribute("TermSet")]
        public string TermSet { get; set; }
        [XmlAttribute("TermAnchor")]
        public string TermAnchor { get; set; }

        /// <summary>
        /// Each entry is written as a Property element inside a CustomProperties element.
        /// </summary>
        [XmlArray("CustomProperties")]
        [XmlArrayItem("Property", typeof(SpFieldCustomPropertyItem))]
        public List<SpFieldCustomPropertyItem> CustomProperties { get; set; }

        bool? _showInDisplayForm;

        /// <summary>
        /// The C# name differs from the XML name: only the attribute string ShowInDisplayForm
        /// decides what is read and written, and an unset value reads as true.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlAttribute("ShowInDisplayForm")]
        public bool ShowInViewDisplayInternal
        {
            get { return _showInDisplayForm.GetValueOrDefault(true); }
            set { _showInDisplayForm = value; }
        }

        [XmlIgnore]
        public bool? ShowInDisplayForm
        {
            get { return _showInDisplayForm; }
            set { _showInDisplayForm = value; }
        }

        bool? _readOnly;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlAttribute("ReadOnly")]
        public bool ReadOnlyInternal
        {
            get { return _readOnly.GetValueOrDefault(); }
            set { _readOnly = value; }
        }

        [XmlIgnore]
        public bool? ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; }
        }

        bool? _unlimitedLengthInDocumentLibrary;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlAttribute("UnlimitedLengthInDocumentLibrary")]
        public bool UnlimitedLengthInDocumentLibraryInternal
        {
            get { return _unlimitedLengthInDocumentLibrary.GetValueOrDefault(); }
            set { _unlimitedLengthInDocumentLibrary = value; }
        }

        [XmlIgnore]
        public bool? UnlimitedLengthInDocumentLibrary
        {
            get { return _unlimitedLengthInDocumentLibrary; }
            set { _unlimitedLengthInDocumentLibrary = value; }
        }

        bool? _restrictedMode;

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlAttribute("RestrictedMode")]
        public bool RestrictedModeInternal
        {
            get { return _restrictedMode.GetValueOrDefault(); }
            set { _restrictedMode = value; }
        }

        [XmlIgnore]
        public bool? RestrictedMode
        {
            get { return _restrictedMode; }
            set { _restrictedMode = value; }
        }
    }
}
