/*
 * Turns one saved filter element tree into a criteria tree by recursion. FilterBuilderFactory
 * picks a builder for each element, CombineFilterBuilder asks the factory again for each of its
 * two children and joins their results, and FieldFilterBuilder ends the recursion with one field
 * comparison. A null result anywhere means no criterion, so a combine node that loses one side
 * collapses to the other, and the branch vanishes only when both sides drop. The fields dictionary
 * and the search term are passed down unchanged to every leaf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Connect.Controllers.DataSource.Getters;
using Cytefen.Connect.LoggerHelp;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Microsoft.Extensions.Logging;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Query.Builders.Filters
{
    /// <summary>
    /// Picks the builder for one element of a saved filter: And/Or combine two criteria, any other
    /// element compares a field (a lookup field when its Field has LookupId="TRUE").
    /// </summary>
    internal static class FilterBuilderFactory
    {
        public static IFilterBuilder GetBuilder(XElement criteria)
        {
            // XName.ToString() puts a namespace in front as {ns}local, so only And and Or elements
            // without a namespace match these cases; every other element goes to the field
            // builder.
            switch (criteria.Name.ToString())
            {
                case "And":
                case "Or":
                    return new CombineFilterBuilder();
            }

            // The flag comes from this element's own Field child and ignores case, so "true" also
            // counts; a missing Field or LookupId gives false.
            return new FieldFilterBuilder(string.Equals(criteria.Element("Field")?.Attribute("LookupId")?.Value, "TRUE", StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// &lt;And&gt;/&lt;Or&gt; with two child criteria; when one side gives no criterion the other
    /// stands alone.
    /// </summary>
    internal class CombineFilterBuilder : IFilterBuilder
    {
        public BaseFilterCriteria GenerateExpression(XElement criteria, IReadOnlyDictionary<string, IField> fields, string searchTerm)
        {
            List<XElement> children = criteria.Elements().ToList();
            // Only the first two children are read, and each side goes back through the factory,
            // so And/Or can be nested to any depth.
            BaseFilterCriteria left = FilterBuilderFactory.GetBuilder(children[0]).GenerateExpression(children[0], fields, searchTerm);
            BaseFilterCriteria right = FilterBuilderFactory.GetBuilder(children[1]).GenerateExpression(children[1], fields, searchTerm);
            // Any name other than exactly "And" becomes Or; the factory sends only And or Or here.
            CombineOperator combineOperator = criteria.Name.ToString() == "And" ? CombineOperator.And : CombineOperator.Or;

            if (left != null && right != null)
                return new CombineFilterCriteria(combineOperator, left, right);
            // Example: And(Eq on Title with value x, Contains with no Value while the search term
            // is empty) has a null right side, so the result is the Eq criterion alone, not an
            // And.
            return left ?? right;
        }
    }

    /// <summary>
    /// &lt;Eq&gt;, &lt;Contains&gt;... with a &lt;Field Name="..."/&gt; and a &lt;Value&gt; (plain text, XML, or a
    /// Getter); without a Value the search term is compared. No value gives no criterion.
    /// </summary>
    internal class FieldFilterBuilder : IFilterBuilder
    {
        private static readonly ILogger Logger = SerilogLogger.CreateLogger<FieldFilterBuilder>();

        /// <summary>
        /// Maps the element name to an operator. A name missing from this table throws
        /// KeyNotFoundException, and the catch below turns that into a null criterion.
        /// </summary>
        private static readonly Dictionary<string, FilterOperator> OperatorStringLookup = new Dictionary<string, FilterOperator>
        {
            { "BeginsWith", FilterOperator.BeginsWith },
            { "Contains", FilterOperator.Contains },
            { "Eq", FilterOperator.Eq },
            { "Geq", FilterOperator.Geq },
            { "Gt", FilterOperator.Gt },
            { "IsNotNull", FilterOperator.IsNotNull },
            { "IsNull", FilterOperator.IsNull },
            { "Lt", FilterOperator.Lt },
            { "Leq", FilterOperator.Leq },
            { "Neq", FilterOperator.Neq }
        };

        private readonly bool _lookupField;

        public FieldFilterBuilder(bool lookupField)
        {
            _lookupField = lookupField;
        }

        public BaseFilterCriteria GenerateExpression(XElement criteria, IReadOnlyDictionary<string, IField> fields, string searchTerm)
        {
            try
            {
                FilterOperator filterOperator = OperatorStringLookup[criteria.Name.ToString()];
                string fieldName = criteria.Element("Field")?.Attribute("Name")?.Value;

                XElement value = criteria.Element("Value");
                string filterValue;
                // Order of the value sources: with no Value element the search term is used; a
                // Getter child is evaluated by waiting synchronously on its async result; any
                // other child element is used as its serialized XML; otherwise the element's text
                // is used.
                if (value == null)
                    filterValue = searchTerm;
                else if (value.Element("Getter") != null)
                    filterValue = GetterFactory.CreateGetter(value.Element("Getter")).GetValueAsync(null).Result?.ToString();
                else if (value.Elements().Any())
                    filterValue = value.Elements().First().ToString();
                else
                    filterValue = value.Value;

                // This also covers the search term, so an empty search makes a leaf that reads it
                // drop out, and its parent combine keeps only the other side.
                if (string.IsNullOrEmpty(filterValue))
                    return null;

                // fields[fieldName] throws when the Field element or its Name is missing (null
                // key) or the name is unknown; the catch logs the error and returns null, the same
                // as no criterion.
                return _lookupField
                    ? new LookupFieldFilterCriteria(fields[fieldName], filterOperator, filterValue)
                    : new FieldFilterCriteria(fields[fieldName], filterOperator, filterValue);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Something went wrong in GenerateExpression in FieldFilterBuilder");
                return null;
            }
        }
    }
}
