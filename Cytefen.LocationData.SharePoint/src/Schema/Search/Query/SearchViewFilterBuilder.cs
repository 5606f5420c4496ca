/*
 * Turns a search view's filter XML into a tree of filter criteria. HandleCriteria dispatches on
 * the element name and recurses: "And"/"Or" become CombineFilterCriteria over every child element,
 * "Not" wraps its first child in NotCriteria, and "RefinerFilterCriteria" becomes a
 * FieldRefinerCriteria leaf bound to a field from searchFields. Any other element name throws
 * ArgumentException.
 */
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.Query.Refiner;
using Cytefen.LocationData.SharePoint.Query.Builders.SearchBuilder.SharePoint;
using Cytefen.Xml.Tools.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Schema.Search.Query
{
    internal class SearchViewFilterBuilder
    {
        private static class Names
        {
            [NotNull]
            public const string Or = "Or";
            [NotNull]
            public const string And = "And";
            [NotNull]
            public const string RefinerFilterCriteria = "RefinerFilterCriteria";
            [NotNull]
            public const string Not = "Not";
            [NotNull]
            public const string Value = "Value";
            [NotNull]
            public const string Operator = "Operator";
            [NotNull]
            public const string Field = "Field";
        }

        /// <summary>
        /// Maps combining element names to operators; Combine is only reached for these two names,
        /// so its lookup cannot miss.
        /// </summary>
        private static readonly Dictionary<string, CombineOperator> CombineOperatorStringLookup = new Dictionary<string, CombineOperator>
        {
            { Names.And, CombineOperator.And },
            { Names.Or, CombineOperator.Or },
        };

        /// <summary>
        /// Keys are the exact Operator attribute values; an unlisted value makes the dictionary
        /// indexer throw KeyNotFoundException. For example, Operator="&gt;=" gives
        /// GreaterThanEqualTo.
        /// </summary>
        private static readonly Dictionary<string, RefinerOperator> RefinerOperatorStringLookup = new Dictionary<string, RefinerOperator>
        {
            { "starts-with", RefinerOperator.Contains_starts_with},
            { "ends-with", RefinerOperator.Contains_ends_with},
            { "equals", RefinerOperator.Equals},
            { ">=", RefinerOperator.GreaterThanEqualTo},
            { ">", RefinerOperator.GreaterThan},
            { "<", RefinerOperator.LessThan},
            { "<=", RefinerOperator.LessThanEqualTo},
            { "range", RefinerOperator.Range},
            { "string", RefinerOperator.String},
        };

        /// <summary>
        /// Returns null for a missing or childless filter element. Otherwise Descendants().First()
        /// is the first child element, so only that root is parsed: with two top-level children,
        /// the second is ignored.
        /// </summary>
        public static BaseFilterCriteria Build(XElement filter, IReadOnlyDictionary<string, IField> searchFields)
        {
            if (filter is null || !filter.HasElements)
            {
                return null;
            }

            return HandleCriteria(filter.Descendants().First(), searchFields);
        }

        private static BaseFilterCriteria HandleCriteria(XElement element, IReadOnlyDictionary<string, IField> searchFields)
        {
            // XName.ToString includes any namespace, so a namespaced element such as "{ns}And"
            // matches no case and throws.
            switch (element.Name.ToString())
            {
                case Names.Or:
                case Names.And:
                    return Combine(element, searchFields);
                case Names.RefinerFilterCriteria:
                    return HandleRefinerFilterCriteria(element, searchFields);
                case Names.Not:
                    return HandleNotFilterCriteria(element, searchFields);
                default:
                    throw new ArgumentException($"Search view filter not supported {element}");
            }
        }

        private static BaseFilterCriteria Combine(XElement element, IReadOnlyDictionary<string, IField> searchFields)
        {
            // Children are parsed recursively in document order; an empty And/Or yields an empty
            // criteria array.
            return new CombineFilterCriteria(CombineOperatorStringLookup[element.Name.ToString()], element.Elements().Select(child => HandleCriteria(child, searchFields)).ToArray());
        }

        private static BaseFilterCriteria HandleRefinerFilterCriteria(XElement element, IReadOnlyDictionary<string, IField> searchFields)
        {
            // Operator is optional, while the Field attribute and the Value child element are both
            // required and checked below.
            var refinerOperator = element.Attribute(Names.Operator)?.Value;
            var fieldName = element.Attribute(Names.Field)?.Value;
            var value = element.GetElementValueAsString(Names.Value);

            if (string.IsNullOrWhiteSpace(fieldName))
            {
                throw new ArgumentNullException("fieldName null or empty. Unvalid Refiner filter");
            }
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentNullException("value null or empty. Unvalid Refiner filter");
            }

            // The indexer throws KeyNotFoundException when the named field is not in the search
            // schema.
            var field = searchFields[fieldName];
            // With no operator given, the constructor without an operator is used and the operator
            // is left to FieldRefinerCriteria.
            if (string.IsNullOrWhiteSpace(refinerOperator))
            {
                return new FieldRefinerCriteria(field, value);
            }
            else
            {
                var @operator = RefinerOperatorStringLookup[refinerOperator];
                return new FieldRefinerCriteria(field, @operator, value);

            }
        }

        private static BaseFilterCriteria HandleNotFilterCriteria(XElement element, IReadOnlyDictionary<string, IField> searchFields)
        {
            // Only the first child is negated; any further children of Not are ignored.
            var child = element.Elements().FirstOrDefault();
            if (child == null)
            {
                throw new ArgumentNullException($"Null or empty not expression {element}. Unvalid Refiner filter");
            }

            return new NotCriteria(HandleCriteria(child, searchFields));
        }
    }
}
