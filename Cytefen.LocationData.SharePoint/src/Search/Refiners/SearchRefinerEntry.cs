/*
 * Describes one refiner shown with search results, built in one of two ways. The first takes a
 * refiner returned by the search service together with its schema field and turns its entries into
 * typed values through RefinerValueFactory. The second takes a refiner definition from a search
 * view, reads title, name and combine operator from its schema XML, and for predefined filters
 * builds values from the schema's Value elements.
 */
using JetBrains.Annotations;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.SharePoint.Schema.Search;
using Cytefen.LocationData.SharePoint.Search.Refiners.RefinerValues;
using Cytefen.LocationData.SharePoint.Search.Refiners.RefinerValues.DateNameTokenizer;
using Cytefen.Restful.Shenanigans.Information.Search.Result;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Xml.Tools.ExtensionMethods;

namespace Cytefen.LocationData.SharePoint.Search.Refiners
{
    internal class SearchRefinerEntry : IRefinerEntry
    {
        private readonly RefinerEntry _refinerEntry;

        public SearchRefinerEntry()
        {
        }

        public SearchRefinerEntry([NotNull] RefinerEntry refinerEntry, [NotNull] IField field)
        {
            Field = field;
            Name = field.InternalName;
            Title = field.Title;
            TypeAsString = field.TypeAsString;
            _refinerEntry = refinerEntry;

            // Each value is created with this entry as its owner, so Field, Name, Title and
            // TypeAsString are already set when the factory runs; Values stays null when the
            // result has no Entries.
            Values = refinerEntry.Entries?.Select(v => RefinerValueFactory.CreateRefinerValue(this, v)).ToList();
        }

        public IField Field { get; internal set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string TypeAsString { get; set; }
        public IReadOnlyList<IRefinerValue> Values { get; internal set; }
        public string CombineOperator { get; set; }

        /// <summary>
        /// Throws when the definition has no schema. Only the PredefinedFilter type gets values
        /// here; any other type leaves Values null, and so does a PredefinedFilter schema without a
        /// Values element.
        /// </summary>
        public static SearchRefinerEntry CreateFromRefinerDefinition(RefinerDefinition definition, IReadOnlyDictionary<string, IField> searchFields)
        {
            if (definition.Schema == null) throw new System.Exception($"Invalid schema xml for custom refiner {definition.Name}. Schema is empty");
            var refinerEntry = new SearchRefinerEntry
            {
                Title = definition.Schema.GetLocalizedTitle(),
                Name = definition.Name,
                CombineOperator = definition.Schema.GetAttributeValueAsString(XmlNames.CombineOperator),
                TypeAsString = definition.TypeAsString
            };

            if (definition.TypeAsString == XmlNames.PredefinedFilter)
                refinerEntry.Values = definition.Schema.Element(XmlNames.Values)?.Elements(XmlNames.Value)
                    .Select(schema => PredefinedFilterRefinerValue.CreateFromXml(refinerEntry, schema, searchFields)).ToList();

            return refinerEntry;
        }


        private static class XmlNames
        {
            [NotNull] public const string Values = "Values";
            [NotNull] public const string Value = "Value";
            [NotNull] public const string CombineOperator = "CombineOperator";
            [NotNull] public const string PredefinedFilter = "PredefinedFilter";
        }
    }
}
