/*
 * Recursively walks a filter criteria tree and writes each node as an FQL fragment. Combine and
 * not nodes wrap their children. Refiner criteria use a chosen value's token or an operator
 * expression. Field criteria first map their filter operator onto a refiner operator. Combine
 * joins the parts of a list and drops the wrapper when there is a single part. Values are
 * formatted with invariant culture and dates as UTC, and unsupported criteria types or operators
 * throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Abstraction.Search;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.Query.Refiner;
using Cytefen.LocationData.SharePoint.Search.Refiners;
using Cytefen.LocationData.SharePoint.Search.Refiners.RefinerValues;

namespace Cytefen.LocationData.SharePoint.Query.Builders.SearchBuilder.SharePoint
{
    /// <summary>
    /// Writes filter criteria as a SharePoint search refinement filter (FQL), e.g.
    /// and(FileType:equals("docx"), not(IsDocument:equals("false"))).
    /// </summary>
    internal static class RefinementFilterBuilder
    {
        public static string BuildFilterExpression(BaseFilterCriteria criteria)
        {
            // Pattern cases are tried from top to bottom, so an object that matches more than one
            // type takes the first case it matches.
            switch (criteria)
            {
                case null:
                    throw new ArgumentException("Unable to build refinement filter, filter value is null");
                case CombineFilterCriteria combine:
                    // Children are built recursively. With no children the result is an empty
                    // string, and with one child that child stands alone without an or()/and()
                    // wrapper.
                    return Combine(combine.CombineOperator == CombineOperator.Or ? "or" : "and",
                        combine.FilterCriteria.Select(BuildFilterExpression).ToList());
                case NotCriteria not:
                    // Negation wraps whatever the inner criteria produce; a null inner criteria
                    // throws from the null case above.
                    return $"not({BuildFilterExpression(not.Criteria)})";
                case FieldRefinerCriteria refiner:
                    return BuildRefinerExpression(refiner);
                case RefinerEntryCollectionCriteria collection:
                    return BuildCollectionExpression(collection);
                case FieldFilterCriteria field:
                    return BuildOperatorExpression(field.Field.InternalName, ToRefinerOperator(field.FilterOperator), field.Value);
                default:
                    throw new NotSupportedException($"Filter criteria type {criteria.GetType()} not supported in search");
            }
        }

        private static string BuildRefinerExpression(FieldRefinerCriteria criteria)
        {
            // A chosen refiner value takes precedence over the operator and value set on the
            // criteria.
            if (criteria.RefinerValue != null)
                return BuildRefinerValueExpression(criteria.Field.InternalName, criteria.RefinerValue);

            // With no operator set, the value is matched exactly, e.g. field FileType with value
            // docx gives FileType:equals("docx").
            return BuildOperatorExpression(criteria.Field.InternalName, criteria.FilterOperator ?? RefinerOperator.Equals, criteria.Value);
        }

        /// <summary>
        /// A value chosen from the search result carries its token (e.g. "ǂǂ646f6378" or
        /// range(...)); a predefined value carries a filter of its own.
        /// </summary>
        private static string BuildRefinerValueExpression(string fieldName, IRefinerValue value)
        {
            // A predefined value whose Filter is null falls through to its token like any other
            // value.
            if (value is PredefinedFilterRefinerValue predefined && predefined.Filter != null)
                return BuildFilterExpression(predefined.Filter);

            // The token goes after the field name unchanged, without quoting, so it must already
            // be valid FQL.
            return $"{fieldName}:{value.Token}";
        }

        /// <summary>
        /// Values chosen in one refiner are joined by the refiner's combine operator ("or" unless
        /// the schema says "and"); the refiners are joined by the criteria's operator.
        /// </summary>
        private static string BuildCollectionExpression(RefinerEntryCollectionCriteria criteria)
        {
            // Refiners with no chosen values are skipped, so they add no part at all. Each entry's
            // key is the field name written before every one of its tokens.
            var entries = criteria.RefinerCollection.Items
                .Where(e => e.Value.Count > 0)
                .Select(e =>
                {
                    // The combine operator is read from the first chosen value's entry only; if
                    // that entry is not a SearchRefinerEntry, the values are or-ed.
                    var entryOperator = (e.Value[0].RefinerEntry as SearchRefinerEntry)?.CombineOperator;
                    return Combine(string.Equals(entryOperator, "and", StringComparison.OrdinalIgnoreCase) ? "and" : "or",
                        e.Value.Select(v => BuildRefinerValueExpression(e.Key, v)).ToList());
                })
                .ToList();

            // Only Or gives or(...), and any other FilterOperator gives and(...). E.g. FileType
            // with tokens a and b chosen, plus Author with token c, gives
            // and(or(FileType:a,FileType:b),Author:c).
            return Combine(criteria.FilterOperator == RefinerOperator.Or ? "or" : "and", entries);
        }

        private static string BuildOperatorExpression(string fieldName, RefinerOperator refinerOperator, object value)
        {
            // The text is placed inside the quotes of equals, starts-with, ends-with and string as
            // it is, and unquoted in the range forms.
            var text = FormatValue(value);
            switch (refinerOperator)
            {
                case RefinerOperator.Equals:
                    return $"{fieldName}:equals(\"{text}\")";
                case RefinerOperator.NotEquals:
                    return $"not({fieldName}:equals(\"{text}\"))";
                case RefinerOperator.BeginsWith:
                    return $"{fieldName}:starts-with(\"{text}\")";
                case RefinerOperator.EndsWith:
                    return $"{fieldName}:ends-with(\"{text}\")";
                case RefinerOperator.String:
                    return $"{fieldName}:string(\"{text}\")";
                case RefinerOperator.Range:
                    // The value is the range itself, e.g. range(2020-01-01T00:00:00Z, max).
                    return $"{fieldName}:{text}";
                case RefinerOperator.GreaterThan:
                    // The from/to option sets whether the bound is exclusive or inclusive, e.g.
                    // GreaterThan 5 on Size gives Size:range(5, max, from="gt").
                    return $"{fieldName}:range({text}, max, from=\"gt\")";
                case RefinerOperator.GreaterThanOrEqual:
                    return $"{fieldName}:range({text}, max, from=\"ge\")";
                case RefinerOperator.LessThan:
                    return $"{fieldName}:range(min, {text}, to=\"lt\")";
                case RefinerOperator.LessThanOrEqual:
                    return $"{fieldName}:range(min, {text}, to=\"le\")";
                default:
                    throw new NotSupportedException($"Refiner operator {refinerOperator} not supported for field {fieldName}");
            }
        }

        private static RefinerOperator ToRefinerOperator(FilterOperator filterOperator)
        {
            // Contains has no operator of its own here and is written as a string(...) match.
            switch (filterOperator)
            {
                case FilterOperator.Equals: return RefinerOperator.Equals;
                case FilterOperator.NotEquals: return RefinerOperator.NotEquals;
                case FilterOperator.BeginsWith: return RefinerOperator.BeginsWith;
                case FilterOperator.EndsWith: return RefinerOperator.EndsWith;
                case FilterOperator.Contains: return RefinerOperator.String;
                case FilterOperator.GreaterThan: return RefinerOperator.GreaterThan;
                case FilterOperator.GreaterThanOrEqual: return RefinerOperator.GreaterThanOrEqual;
                case FilterOperator.LessThan: return RefinerOperator.LessThan;
                case FilterOperator.LessThanOrEqual: return RefinerOperator.LessThanOrEqual;
                default:
                    throw new NotSupportedException($"Filter operator {filterOperator} not supported in search");
            }
        }

        private static string FormatValue(object value)
        {
            // ToUniversalTime treats an Unspecified kind as local time. The F specifiers drop
            // trailing zero fractions, so 03:04:05.500 gives 03:04:05.5Z, and a whole second gives
            // 03:04:05Z with no dot.
            if (value is DateTime date)
                return $"{date.ToUniversalTime():yyyy-MM-ddTHH:mm:ss.FFFZ}";

            // Invariant culture keeps 1.5 as "1.5" in every locale, and a null value gives an
            // empty string.
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
        }

        /// <summary>
        /// No part gives an empty filter, one part stands alone, several are wrapped, e.g. or(a,b,c).
        /// </summary>
        private static string Combine(string op, IReadOnlyList<string> parts)
        {
            // At the top level, an empty result is dropped by the empty-string check in
            // SearchQueryBuilder.
            if (parts.Count == 0)
                return string.Empty;

            if (parts.Count == 1)
                return parts[0];

            // Parts are joined with bare commas and no spaces, e.g. or(a,b,c).
            return $"{op}({string.Join(",", parts)})";
        }
    }
}
