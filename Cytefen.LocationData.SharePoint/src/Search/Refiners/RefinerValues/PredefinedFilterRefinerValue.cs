/*
 * Refiner value built from an XML definition element rather than from a search result. The element
 * supplies a localized title, and its Name attribute is used as both value and token. Its child
 * Filter element becomes filter criteria against the given search fields. The constructor stores
 * the refiner entry, and CreateFromXml then sets the other properties through an object
 * initializer. Filter has a private setter, so only this class can assign it.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.SharePoint.Schema.Search.Query;
using Cytefen.Restful.Shenanigans.Information.Search.Result;
using Cytefen.Xml.Tools.ExtensionMethods;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Search.Refiners.RefinerValues
{
    internal class PredefinedFilterRefinerValue : BaseSearchRefinerValue
    {
        public PredefinedFilterRefinerValue(SearchRefinerEntry entry)
            :base()
        {
            RefinerEntry = entry;
        }

        /// <summary>
        /// Element returns null when there is no Filter child, and that null is passed to the
        /// builder as is.
        /// </summary>
        public static IRefinerValue CreateFromXml(SearchRefinerEntry entry, XElement element, IReadOnlyDictionary<string, IField> searchFields) => new PredefinedFilterRefinerValue(entry)
        {
            Title = Schema.Search.LocalizationHelper.GetLocalizedTitle(element),
            Filter = SearchViewFilterBuilder.Build(element.Element(XmlNames.Filter), searchFields),
            Value = element.GetAttributeValueAsString(XmlNames.Name),
            Token = element.GetAttributeValueAsString(XmlNames.Name),
        };

        public BaseFilterCriteria Filter { get; private set; }

        /// <summary>
        /// Element looks up Filter as a plain string name with no namespace, so the child element
        /// must be unqualified.
        /// </summary>
        private static class XmlNames
        {
            [NotNull]
            public const string Filter = "Filter";

            [NotNull]
            public const string Name = "Name";
        }
    }
}
