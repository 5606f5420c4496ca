/*
 * Holds one search display view built from a View XML element. CreateFromXml requires at least one
 * Fields/Field name, keeps only names found in the search schema, and reads refiners, a filter via
 * SearchViewFilterBuilder, a row limit and duplicate trimming. Missing values fall back to a row
 * limit of 50, TrimDuplicates true and IsDefaultView false, and ViewType stays "Display".
 */
using Cytefen.LocationData.Abstraction.HandlerFunctions;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query.Criteria;
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using System.Linq;
using System.Xml.Linq;
using Cytefen.LocationData.SharePoint.Query.Builders.SearchBuilder.SharePoint;
using Cytefen.LocationData.SharePoint.Schema.Search.Query;
using Cytefen.LocationData.SharePoint.Search.Refiners;
using Cytefen.Xml.Tools.ExtensionMethods;

namespace Cytefen.LocationData.SharePoint.Schema.Search
{
    internal class SharePointSearchView : IView
    {
        private static class XmlNames
        {
            [NotNull]
            public const string Name = "Name";
            [NotNull]
            public const string Default = "Default";
            [NotNull]
            public const string Fields = "Fields";
            [NotNull]
            public const string Field = "Field";
            [NotNull]
            public const string Refiners = "Refiners";
            [NotNull]
            public const string Refiner = "Refiner";
            [NotNull]
            public const string Filter = "RefinerFilter";
            [NotNull]
            public const string RowLimit = "RowLimit";
            [NotNull]
            public const string TrimDuplicates = "TrimDuplicates";
        }

        /// <summary>
        /// Setters are internal, so only code in this assembly, such as CreateFromXml, fills a
        /// view.
        /// </summary>
        public string ViewType { get; internal set; } = "Display";

        public object Id { get; internal set; }

        public string Title { get; internal set; }

        public string InternalName { get; internal set; }

        public IReadOnlyList<IField> Fields { get; internal set; }

        public bool IsDefaultView { get; internal set; }

        public string ViewScope { get; internal set; }

        public int RowLimit { get; internal set; }

        public IReadOnlyList<RefinerDefinition> Refiners { get; internal set; }

        public BaseFilterCriteria Filter { get; internal set; }

        public bool TrimDuplicates { get; internal set; }

        public SharePointSearchView()
        {
            
        }

        /// <summary>
        /// Throws when the Fields element is absent or lists no Field entries, even if the other
        /// parts of the view are valid.
        /// </summary>
        internal static SharePointSearchView CreateFromXml(XElement viewXml, IReadOnlyDictionary<string, IField> searchFields)
        {
            var viewFieldNames = viewXml.Element(XmlNames.Fields)?.Elements(XmlNames.Field)?.Select(f => f.Value).ToList();

            if (viewFieldNames is null || viewFieldNames.Count == 0)
            {
                throw new ArgumentNullException($"View fields not specified for search view schema {viewXml}");
            }

            // Unknown names are dropped silently and XML order is kept: names Title, Missing and
            // Path, with only Title and Path in the schema, give [Title, Path].
            var viewFields = viewFieldNames.Where(fieldName => searchFields.ContainsKey(fieldName)).Select(fieldName => searchFields[fieldName]).ToList();
            // Null rather than an empty list when the view has no Refiners element.
            var refiners = viewXml.Element(XmlNames.Refiners)?.Elements(XmlNames.Refiner)?.Select(RefinerDefinition.CreateFromXml).ToList();
            // A missing RowLimit element means 50 rows.
            var rowLimit = viewXml.GetElementValueAsInt(XmlNames.RowLimit) ?? 50;

            // Without a Name attribute, Id and InternalName both fall back to the same new GUID.
            var viewName = viewXml.GetAttributeValueAsString(XmlNames.Name) ?? Guid.NewGuid().ToString();
            // Filter is null when RefinerFilter is missing or has no child elements;
            // TrimDuplicates defaults to true.
            var view = new SharePointSearchView()
            {
                Id = viewName,
                InternalName = viewName,
                Title = LocalizationHelper.GetLocalizedTitle(viewXml),
                IsDefaultView = viewXml.GetAttributeValueAsBool(XmlNames.Default) ?? false,
                Fields = viewFields,
                Refiners = refiners,
                Filter = SearchViewFilterBuilder.Build(viewXml.Element(XmlNames.Filter), searchFields),
                TrimDuplicates = viewXml.GetElementValueAsBool(XmlNames.TrimDuplicates) ?? true,
                RowLimit = rowLimit,
            };

            return view;
        }
    }
}
