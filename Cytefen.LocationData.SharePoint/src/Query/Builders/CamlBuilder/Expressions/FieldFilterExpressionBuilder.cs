/*
 * Renders one field filter or lookup-field filter as a CAML comparison element such as Eq. The
 * element holds a FieldRef by internal name and, except for IsNull and IsNotNull, a typed Value.
 * Plain fields take the Value type from the field's SharePoint type text and write DateTime values
 * as UTC text. Lookup fields compare by LookupId as an Integer, and User fields can compare
 * against a UserID element.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.SharePoint.Abstraction;

namespace Cytefen.LocationData.SharePoint.Query.Builders.CamlBuilder.Expressions
{
    internal class FieldFilterExpressionBuilder : IFilterExpressionBuilder
    {
        public XElement GenerateExpression(BaseFilterCriteria criteria)
        {
            if (criteria is FieldFilterCriteria fieldFilter)
            {
                return DefaultFilterExpression(fieldFilter.FilterOperator, fieldFilter);
            }

            if (criteria is LookupFieldFilterCriteria lookupFieldFilter)
            {
                return LookupFilterExpression(lookupFieldFilter.FilterOperator, lookupFieldFilter);
            }

            // criteria?.GetType() keeps a null criteria from failing while the message is built,
            // so null also ends in NotSupportedException.
            throw new System.NotSupportedException($"Filter criteria type {criteria?.GetType()} not supported");
        }

        private XElement DefaultFilterExpression(FilterOperator filterOperation, FieldFilterCriteria criteria)
        {
            // The lookup runs first, so an operator outside the table throws KeyNotFoundException
            // before any XML is built.
            var op = OperatorStringLookup[filterOperation];

            // Null checks carry no Value element, only the FieldRef being tested.
            if (filterOperation == FilterOperator.IsNotNull || filterOperation == FilterOperator.IsNull)
            {
                return new XElement(op,
                    new XElement(CamlNames.FieldRef,
                        new XAttribute(CamlNames.Name, criteria.Field.InternalName)));
            }

            var value = GetFilterValueAsString(criteria);

            return new XElement(op,
                new XElement(CamlNames.FieldRef,
                    new XAttribute(CamlNames.Name, criteria.Field.InternalName)),
                new XElement(CamlNames.Value, new XAttribute(CamlNames.Type, ((ISharePointField)criteria.Field).TypeAsString), value));
        }

        private XElement LookupFilterExpression(FilterOperator filterOperation, LookupFieldFilterCriteria criteria)
        {
            var op = OperatorStringLookup[filterOperation];

            // The value is worked out before the null-check branch, so for IsNull and IsNotNull it
            // is computed and then not used.
            var value = GetLookupFilterValueAsString(criteria);

            if (filterOperation == FilterOperator.IsNotNull || filterOperation == FilterOperator.IsNull)
            {
                return new XElement(op,
                    new XElement(CamlNames.FieldRef,
                        new XAttribute(CamlNames.Name, criteria.Field.InternalName)));
            }

            return new XElement(op,
                new XElement(CamlNames.FieldRef,
                    new XAttribute(CamlNames.Name, criteria.Field.InternalName),
                    new XAttribute(CamlNames.LookupId, CamlNames.TrueValue)),
                new XElement(CamlNames.Value,
                    new XAttribute(CamlNames.Type, CamlNames.Integer),
                    value));
        }

        /// <summary>
        /// Returns object rather than string so that an XCData value can be added as a child node
        /// as it stands, instead of being escaped as text.
        /// </summary>
        private object GetFilterValueAsString(FieldFilterCriteria criteria)
        {
            if (((ISharePointField)criteria.Field).TypeAsString == "DateTime")
            {
                string dateString;
                switch (criteria.Value)
                {
                    case System.DateTime dateValue:
                        // ToUniversalTime treats an Unspecified kind as local time; the result is
                        // written with up to three fraction digits and a trailing Z.
                        dateString = $"{dateValue.ToUniversalTime():yyyy-MM-ddTHH:mm:ss.FFFZ}";
                        break;
                    // A string passes only if it contains "Now" (a case-sensitive match), and is
                    // then written unchanged; any other string or value type throws.
                    case string value when value.Contains("Now"):
                        dateString = value;
                        break;
                    default:
                        throw new System.Exception(
                            $"Unable to parse date filter value {criteria.Value} for field {criteria.Field.InternalName}");
                }

                return dateString;
            }

            if (criteria.Value is XCData valueXCData)
            {
                return valueXCData;
            }

            // Null becomes empty text; a number is written with the invariant culture, so 1.5
            // always comes out as "1.5".
            return System.Convert.ToString(criteria.Value, System.Globalization.CultureInfo.InvariantCulture);
        }

        private object GetLookupFilterValueAsString(LookupFieldFilterCriteria criteria)
        {
            var type = ((ISharePointField)criteria.Field).TypeAsString;
            if (type == "UserMulti" || type == "User")
            {
                // Text that starts with "<UserID" in any case is replaced by an empty UserID
                // element, so the raw text is not emitted; other values become their text, and
                // null becomes empty.
                if (criteria.Value?.ToString().StartsWith("<UserID", System.StringComparison.CurrentCultureIgnoreCase) ?? false)
                {
                    return new XElement("UserID");
                }
                else
                {
                   return criteria.Value?.ToString() ?? "";
                }
            }

            if (criteria.Value is XCData valueXCData)
            {
                return valueXCData;
            }

            return criteria.Value?.ToString() ?? "";
        }

        /// <summary>
        /// Maps each operator to its CAML element name, including the unary IsNull and IsNotNull.
        /// </summary>
        private static readonly Dictionary<FilterOperator, string> OperatorStringLookup =
            new Dictionary<FilterOperator, string>
            {
                {FilterOperator.BeginsWith, "BeginsWith"},
                {FilterOperator.Contains, "Contains"},
                {FilterOperator.Eq, "Eq"},
                {FilterOperator.Geq, "Geq"},
                {FilterOperator.Gt, "Gt"},
                {FilterOperator.IsNotNull, "IsNotNull"},
                {FilterOperator.IsNull, "IsNull"},
                {FilterOperator.Lt, "Lt"},
                {FilterOperator.Leq, "Leq"},
                {FilterOperator.Neq, "Neq"}
            };
    }
}
