/*
 * Reads the autocomplete lookup configuration embedded in a field's schema XML into an immutable
 * definition. Get confirms the field is an autocomplete lookup and passes its SchemaXml to Parse.
 * Parse locates the CytefenAutoCompleteLookUpField element, retrying on an HTML-decoded copy if
 * needed. It then requires a target web URL, a root folder name, at least one search field and at
 * least one mapping, and treats view fields, an additional filter, the two flags and the separator
 * as optional. The constructor repeats the null checks, and the nested Filter, Field and Mapping
 * types each validate their own arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using CommunityToolkit.Diagnostics;
using Cytefen.Restful.Shenanigans.Exceptions;
using Cytefen.Restful.Shenanigans.Information.Field;
using Cytefen.SharePoint.Abstractions.Model;
using Cytefen.UrlUtilities;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.AutoComplete
{
    public class CytefenAutoCompleteDefinition
    {
        [NotNull]
        public static CytefenAutoCompleteDefinition Get([NotNull] IField cytefenAutoCompleteFieldInformation)
        {
            Guard.IsNotNull(cytefenAutoCompleteFieldInformation, nameof(cytefenAutoCompleteFieldInformation));

            // The wrong field type is reported as ArgumentException, separate from the
            // CytefenAutocompleteParseException thrown for bad schema content.
            if (cytefenAutoCompleteFieldInformation.IsCytefenAutoCompleteLookupField() == false)
                throw new ArgumentException("Field: " + cytefenAutoCompleteFieldInformation.InternalName + " is not an Cytefen Autocomplete Field");

            return Parse(cytefenAutoCompleteFieldInformation.SchemaXml);
        }

        [NotNull]
        internal static CytefenAutoCompleteDefinition Parse([NotNull] XContainer fieldDefinitionSchemaElement)
        {
            Guard.IsNotNull(fieldDefinitionSchemaElement, nameof(fieldDefinitionSchemaElement));

            // Throws when no CytefenAutoCompleteLookUpField element exists even after
            // HTML-decoding, so every later read has an element to work on.
            var autoCompleteFieldSchemaElement = GetCytefenAutoCompleteElementFromFieldSchemaElement(fieldDefinitionSchemaElement);

            // XML attribute names are case-sensitive, so an attribute spelled targetWebUrl would
            // not be found and would raise the exception below.
            string targetWebUrl = autoCompleteFieldSchemaElement
                .Attribute("TargetWebUrl")
                ?.Value;

            if (string.IsNullOrWhiteSpace(targetWebUrl))
                throw new CytefenAutocompleteParseException($"TargetWebUrl does not have a value");

            string targetListRootFolderName = autoCompleteFieldSchemaElement
                .Attribute("TargetListRootFolderName")
                ?.Value;

            if (string.IsNullOrWhiteSpace(targetListRootFolderName))
                throw new CytefenAutocompleteParseException($"TargetListRootFolderName does not have a value");

            // Every child of SearchFields counts whatever its element name, unlike ViewFields,
            // which only takes Field children. Children without a non-blank Name are dropped, and
            // a missing SearchFields element leaves the result null.
            var searchFields =
                autoCompleteFieldSchemaElement
                    .Element("SearchFields")?
                    .Elements()
                    .Select(fieldElement => fieldElement.Attribute("Name")?.Value)
                    .Where(searchFieldInternalName => !string.IsNullOrWhiteSpace(searchFieldInternalName))
                    .Select(searchFieldInternalName => new Field(searchFieldInternalName))
                    .ToList();

            // Comparing with true covers both failure cases: null when SearchFields is absent, and
            // false when every child was dropped for lacking a Name.
            if (searchFields?.Any() != true)
                throw new CytefenAutocompleteParseException($"No SearchFields specified");

            // ViewFields becomes an empty list when the element is absent, so the constructor's
            // guard always receives a list.
            var viewFields =
                autoCompleteFieldSchemaElement
                    .Element("ViewFields")?
                    .Elements("Field")
                    .Where(e => !string.IsNullOrWhiteSpace(e.Attribute("Name")?.Value))
                    .Select(vfe => new Field(vfe.Attribute("Name").Value, vfe.Attribute("DisplayName")?.Value)).ToList()
                ?? new List<Field>();

            var mappings = new List<Mapping>();
            
            var fieldMappings = autoCompleteFieldSchemaElement.Element("FieldMappings");
            
            if (fieldMappings != null)
            {
                // Children are taken regardless of element name; one lacking a non-blank Source or
                // Target is skipped silently rather than rejected.
                foreach (var xElement in fieldMappings.Elements())
                {
                    string source = xElement.Attribute("Source")?.Value;

                    if (string.IsNullOrWhiteSpace(source))
                        continue;

                    string target = xElement.Attribute("Target")?.Value;

                    if (string.IsNullOrWhiteSpace(target))
                        continue;

                    bool isKeyMapping = false;

                    // bool.TryParse ignores case, so "True" gives true, while anything unparsable
                    // such as "yes" sets isKeyMapping back to false.
                    var isKeyValue = xElement.Attribute("IsKeyMapping")?.Value;

                    if (isKeyValue != null)
                        bool.TryParse(isKeyValue, out isKeyMapping);

                    mappings.Add(new Mapping(source, target, isKeyMapping));
                }
            }

            // This also throws when a FieldMappings element exists but every child was skipped.
            if (!mappings.Any())
                throw new CytefenAutocompleteParseException($"No Mappings specified");

            var additionalFilterElement = autoCompleteFieldSchemaElement
                .Element("AdditionalFilter");

            // Value concatenates all descendant text of the element, so whitespace-only content
            // means no static filter.
            string additionalFilterString = additionalFilterElement?.Value.Trim();

            Filter staticFilter = null;
            
            if (string.IsNullOrWhiteSpace(additionalFilterString) == false)
            {
                // additionalFilterElement is known to be non-null here because its text was
                // non-blank. Any non-blank CombineOperator is kept verbatim; only a missing or
                // blank one falls back to "and".
                string combineOperator = additionalFilterElement?.Attribute("CombineOperator")?.Value;

                if (string.IsNullOrWhiteSpace(combineOperator))
                    combineOperator = "and";

#pragma warning disable RCS1171 // Simplify lazy initialization.
                staticFilter = new Filter(additionalFilterString, combineOperator);
#pragma warning restore RCS1171 // Simplify lazy initialization.
            }

            var multiValue = false;

            var multiValueSetting = autoCompleteFieldSchemaElement
                .Attribute("IsMultiValue")?.Value;

            // Same pattern as IsKeyMapping: a missing, blank or unparsable value leaves the flag
            // false.
            if (!string.IsNullOrWhiteSpace(multiValueSetting))
                bool.TryParse(multiValueSetting, out multiValue);

            var allowDuplicates = false;

            var allowDuplicateSetting = autoCompleteFieldSchemaElement
                .Attribute("AllowDuplicates")?.Value;

            if (!string.IsNullOrWhiteSpace(allowDuplicateSetting))
                bool.TryParse(allowDuplicateSetting, out allowDuplicates);

            // Read exactly under this attribute name with no default, so MultiValueSeparator can
            // be null.
            var separator = autoCompleteFieldSchemaElement
                .Attribute("MultiValueSeperator")?.Value;

            return new CytefenAutoCompleteDefinition(targetWebUrl, targetListRootFolderName, searchFields, viewFields!, mappings, staticFilter, multiValue, allowDuplicates, separator);
        }

        [NotNull]
        private static XElement GetCytefenAutoCompleteElementFromFieldSchemaElement([NotNull] XContainer fieldSchema)
        {
            // Descendants searches the whole subtree below the container, and the first match in
            // document order wins.
            var autoCompleteFieldSchemaElement = fieldSchema
                .Descendants("CytefenAutoCompleteLookUpField")
                .FirstOrDefault();

            // Sometimes when it's been serialized into something, all the "<"-characters gets replace with html-encoded
            if (autoCompleteFieldSchemaElement == null)
            {
                // The schema is serialized, HTML-decoded and reparsed, so entity-encoded markup
                // inside a text node becomes real elements. If the decoded text is not well-formed
                // XML, XElement.Parse throws XmlException instead of the parse exception below.
                autoCompleteFieldSchemaElement = XElement.Parse(HttpUtility.HtmlDecode(fieldSchema.ToString()))
                    .Descendants("CytefenAutoCompleteLookUpField")
                    .FirstOrDefault();
            }

            if (autoCompleteFieldSchemaElement == null)
                throw new CytefenAutocompleteParseException($"CytefenAutoCompleteLookUpField element not found");

            return autoCompleteFieldSchemaElement;
        }

        /// <summary>
        /// Checks only for null lists and null entries; emptiness of search fields and mappings is
        /// enforced by Parse, not here. The lists are stored as given.
        /// </summary>
        public CytefenAutoCompleteDefinition(
            [NotNull] string targetWebUrl,
            [NotNull] string targetListRootFolderName,
            [NotNull, ItemNotNull] IReadOnlyList<Field> searchFields,
            [NotNull, ItemNotNull] IReadOnlyList<Field> viewFields,
            [NotNull, ItemNotNull] IReadOnlyList<Mapping> mappings,
            [CanBeNull]            Filter staticFilter,
            bool isMultiValue,
            bool allowDuplicates,
            string multiValueSeparator)
        {
            Guard.IsNotNullOrWhiteSpace(targetWebUrl, nameof(targetWebUrl));
            Guard.IsNotNullOrWhiteSpace(targetListRootFolderName, nameof(targetListRootFolderName));
            Guard.IsNotNull(searchFields, nameof(searchFields));
            if (searchFields.Any(sf => sf == null))
                throw new ArgumentException("Can not contain null entries", nameof(searchFields));

            Guard.IsNotNull(viewFields, nameof(viewFields));
            if (viewFields.Any(vf => vf == null))
                throw new ArgumentException("Can not contain null entries", nameof(viewFields));

            Guard.IsNotNull(mappings, nameof(mappings));
            if (mappings.Any(sf => sf == null))
                throw new ArgumentException("Can not contain null entries", nameof(mappings));

            TargetWebUrl = targetWebUrl;
            TargetListRootFolderName = targetListRootFolderName;
            StaticFilter = staticFilter;
            SearchFields = searchFields;
            ViewFields = viewFields;
            Mappings = mappings;

            // The flags and separator are stored without validation.
            IsMultiValue = isMultiValue;
            AllowDuplicates = allowDuplicates;
            MultiValueSeparator = multiValueSeparator;
        }

        [NotNull]
        public string TargetWebUrl { get; }

        [NotNull]
        public string TargetListRootFolderName { get; }

        [NotNull, ItemNotNull]
        public IReadOnlyList<Field> SearchFields { get; }

        [NotNull, ItemNotNull]
        public IReadOnlyList<Field> ViewFields { get; }

        [NotNull, ItemNotNull]
        public IReadOnlyList<Mapping> Mappings { get; }

        [CanBeNull]
        public Filter StaticFilter { get; }

        public bool IsMultiValue { get; }
        public bool AllowDuplicates { get; }
        public string MultiValueSeparator { get; }

        /// <summary>
        /// Both parts are required non-blank; Parse only creates a Filter when the additional
        /// filter text is non-blank.
        /// </summary>
        public class Filter
        {
            public Filter([NotNull] string restFilter, [NotNull] string combineOperator)
            {
                Guard.IsNotNullOrWhiteSpace(restFilter, nameof(restFilter));
                Guard.IsNotNullOrWhiteSpace(combineOperator, nameof(combineOperator));

                RestFilter = restFilter;
                CombineOperator = combineOperator;
            }

            [NotNull]
            public string RestFilter { get; }

            [NotNull]
            public string CombineOperator { get; }
        }

        public class Field
        {
            /// <summary>
            /// Only the internal name is required; a null display override is allowed.
            /// </summary>
            public Field([NotNull] string internalName, string displayNameOverride = null)
            {
                Guard.IsNotNullOrWhiteSpace(internalName, nameof(internalName));

                InternalName = internalName;
                DisplayNameOverride = displayNameOverride;
            }

            [NotNull]
            public string InternalName { get; }

            public string DisplayNameOverride { get; }

            /// <summary>
            /// Lets a Field be used directly as a string key, as GetValuesToSet does with mapping
            /// sources and targets. A null Field throws NullReferenceException here.
            /// </summary>
            public static implicit operator string(Field field) => field.InternalName;

            /// <summary>
            /// Goes through the constructor, so converting a blank string throws.
            /// </summary>
            public static implicit operator Field(string internalName) => new Field(internalName);
        }

        public class Mapping
        {
            /// <summary>
            /// Validates the raw strings before wrapping them in Field, which would otherwise throw
            /// the same guard error with a different parameter name.
            /// </summary>
            public Mapping(string source, string target, bool isKey)
            {
                Guard.IsNotNullOrWhiteSpace(source, nameof(source));
                Guard.IsNotNullOrWhiteSpace(target, nameof(target));

                IsKey = isKey;
                Source = new Field(source);
                Target = new Field(target);
            }

            public bool IsKey { get; }

            [NotNull]
            public Field Source { get; }

            [NotNull]
            public Field Target { get; }
        }
    }
}
