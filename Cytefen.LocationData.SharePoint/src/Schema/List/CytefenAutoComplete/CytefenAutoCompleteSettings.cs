/*
 * Reads the settings of an auto-complete lookup field from its SharePoint field schema XML.
 * CreateFromXml follows the Customization, ArrayOfProperty, Property and Value elements and then
 * finds the settings element. It takes either the Value's text parsed as XML or its
 * CytefenAutoCompleteLookUpField child. Attributes are copied into scalar properties, and child
 * lists become FieldRef, FieldMapping and Filter objects. All setters are private, so the factory
 * is the only way to fill an instance. KeyMapping and SelfMapping search the stored mappings each
 * time they are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Logging;
using JetBrains.Annotations;
using Cytefen.Xml.Tools.ExtensionMethods;

namespace Cytefen.LocationData.SharePoint.Schema.List.CytefenAutoComplete
{
    internal class CytefenAutoCompleteSettings
    {
        /// <summary>
        /// Names of the elements and attributes looked up in the schema XML; lookups compare names
        /// exactly, including case.
        /// </summary>
        private static class XmlNames
        {
            public const string Customization = "Customization";
            public const string ArrayOfProperty = "ArrayOfProperty";
            public const string Property = "Property";
            public const string Value = "Value";

            public const string Name = "Name";
            public const string Field = "Field";

            public const string CytefenAutoCompleteLookUpField = "CytefenAutoCompleteLookUpField";

            public const string TargetListRootFolderName = "TargetListRootFolderName";

            public const string ActivateNoSelectionWarning = "ActivateNoSelectionWarning";

            public const string IsMultiValue = "IsMultiValue";
            public const string AllowDuplicates = "AllowDuplicates";
            /// <summary>
            /// Only this string is matched against the XML attribute, so renaming the constant or
            /// the MultiValueSeparator property does not change what is read.
            /// </summary>
            public const string MultiValueSeparator = "MultiValueSeperator";
            public const string FixedWidth = "FixedWidth";
            public const string TargetWebUrl = "TargetWebUrl";
            public const string HideFields = "HideFields";
            public const string ReadOnlyFields = "ReadOnlyFields";
            public const string SearchFields = "SearchFields";
            public const string ViewFields = "ViewFields";
            public const string FieldMappings = "FieldMappings";
            public const string Mapping = "Mapping";

            public const string AdditionalFilter = "AdditionalFilter";
        }

        /// <summary>
        /// Returns null when the Customization, ArrayOfProperty, Property, Value path is missing or
        /// no settings element is found. A null fieldSchema also ends here as null, through the
        /// null-conditional chain.
        /// </summary>
        public static CytefenAutoCompleteSettings CreateFromXml([NotNull] XElement fieldSchema, [CanBeNull] ILogger logger)
        {
            var customization = fieldSchema?.Element(XmlNames.Customization);
            // Only the first Property element under ArrayOfProperty is examined; any further
            // Property elements are ignored.
            var property = customization?.Element(XmlNames.ArrayOfProperty)?.Element(XmlNames.Property);
            
            var valueElement = property?.Element(XmlNames.Value);
            if (valueElement == null)
            {
                return null;
            }

            XElement element;
            // Apparently for multi-valued fields, the properties seem to be quite a bit different from single-valued ones, as multi-valued properties contain their sub-properties as a raw xml value.
            if (!valueElement.Elements().Any() && !string.IsNullOrWhiteSpace(valueElement.Value))
            {
                // When Value has no child elements but non-blank text, that text is parsed as its
                // own XML document and its root is used whatever its name. Text that is not
                // well-formed XML makes XElement.Parse throw an XmlException, which is not caught
                // here.
                element = XElement.Parse(valueElement.Value);
            }
            else
            {
                // Otherwise the settings must be an inline child with exactly this name; a Value
                // with other children, or with blank text, yields null.
                element = valueElement.Element(XmlNames.CytefenAutoCompleteLookUpField);
            }
            
            if (element == null)
            {
                // The whole field schema is put into the message to identify the field; without a
                // logger this failure returns null silently.
                logger?.Log($"Invalid CytefenAutoComplete schema {fieldSchema}");
                return null;
            }

            // The field's own internal name comes from the schema root's Name attribute, not from
            // the settings element; it is passed to every FieldMapping and later used by
            // SelfMapping.
            var internalName = fieldSchema.GetAttributeValueAsString(XmlNames.Name);

            // Absent boolean attributes become false. When a list container such as HideFields is
            // absent, the null-conditional leaves that property null, while a present container
            // with no matching children gives an empty list.
            var result = new CytefenAutoCompleteSettings {
                InternalFieldName = internalName,
                TargetWebUrl = element.GetAttributeValueAsString(XmlNames.TargetWebUrl),
                TargetListRootFolderName = element.GetAttributeValueAsString(XmlNames.TargetListRootFolderName),
                ActivateNoSelectionWarning = element.GetAttributeValueAsBool(XmlNames.ActivateNoSelectionWarning) ?? false,
                IsMultiValue = element.GetAttributeValueAsBool(XmlNames.IsMultiValue) ?? false,
                AllowDuplicates = element.GetAttributeValueAsBool(XmlNames.AllowDuplicates) ?? false,
                MultiValueSeparator = element.GetAttributeValueAsString(XmlNames.MultiValueSeparator),
                FixedWidth = element.GetAttributeValueAsBool(XmlNames.FixedWidth) ?? false,
                HideFields = element.Element(XmlNames.HideFields)
                                    ?.Elements(XmlNames.Field)
                                    .Select(FieldRef.CreateFromXml)
                                    .ToList(),
                ReadOnlyFields = element.Element(XmlNames.ReadOnlyFields)
                                        ?.Elements(XmlNames.Field)
                                        .Select(FieldRef.CreateFromXml)
                                        .ToList(),
                SearchFields = element.Element(XmlNames.SearchFields)
                                      ?.Elements(XmlNames.Field)
                                      .Select(FieldRef.CreateFromXml)
                                      .ToList(),
                ViewFields = element.Element(XmlNames.ViewFields)
                                    ?.Elements(XmlNames.Field)
                                    .Select(FieldRef.CreateFromXml)
                                    .ToList(),
                FieldMappings = element.Element(XmlNames.FieldMappings)
                                       ?.Elements(XmlNames.Mapping)
                                       .Select(xml => FieldMapping.CreateFromXml(xml, internalName))
                                       .ToList(),
                AdditionalFilter = Filter.CreateFromXml(element.Element(XmlNames.AdditionalFilter))
            };
            return result;
        }

        /// <summary>
        /// Private because it serves only SelfMapping, which uses it to find the mapping whose
        /// target is this field itself.
        /// </summary>
        private string InternalFieldName { get; set; }

        public string TargetWebUrl { get; private set; }

        public string TargetListRootFolderName { get; private set; }

        public bool ActivateNoSelectionWarning { get; private set; }

        public bool IsMultiValue { get; private set; }

        public bool AllowDuplicates { get; private set; }

        public string MultiValueSeparator { get; private set; }

        public bool FixedWidth { get; private set; }

        public IReadOnlyList<FieldRef> HideFields { get; private set; }

        public IReadOnlyList<FieldRef> ReadOnlyFields { get; private set; }

        public IReadOnlyList<FieldRef> SearchFields { get; private set; }

        public IReadOnlyList<FieldRef> ViewFields { get; private set; }

        public IReadOnlyList<FieldMapping> FieldMappings { get; private set; }

        public Filter AdditionalFilter { get; private set; }

        /// <summary>
        /// The first mapping flagged as the key mapping; any later flagged mappings are ignored. It
        /// is null when FieldMappings is null or no mapping is flagged.
        /// </summary>
        public FieldMapping KeyMapping => FieldMappings?.FirstOrDefault(f => f.IsKeyMapping);

        /// <summary>
        /// Example: for a schema Name of "Customer", this picks the first mapping whose Target
        /// equals "Customer". Mappings with a null Target are skipped, and the result is null when
        /// nothing matches.
        /// </summary>
        public FieldMapping SelfMapping => FieldMappings?.FirstOrDefault(f => f.Target?.Equals(InternalFieldName) == true);
    }
}
