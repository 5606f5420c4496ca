/*
 * Turns a single field condition into a filter fragment for the REST query. Contains and
 * BeginsWith become function calls and skip the schema. Every other operator looks up the field in
 * the schema and formats the value by the field's type as boolean, number, date or quoted text.
 * Text and date strings are escaped before quoting; numbers and booleans are written bare.
 */
using System;
using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Browsing.Interfaces;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using Cytefen.Restful.Shenanigans.Tools;

namespace Cytefen.Restful.Shenanigans.Browsing.Web.Query.Builders.RestBuilder.Expressions
{
    internal class RestFieldFilterExpressionBuilder : IRestFilterExpressionBuilder
    {
        /// <summary>
        /// An operator missing from this map throws KeyNotFoundException in every Create method.
        /// </summary>
        private static readonly Dictionary<FilterOperator, string> OperatorStringLookup = new()
        {
            { FilterOperator.BeginsWith, "startswith" },
            { FilterOperator.Contains, "substringof" },
            { FilterOperator.Equals, "eq" },
            { FilterOperator.GreaterThanOrEqual, "ge" },
            { FilterOperator.GreaterThan, "gt" },
            { FilterOperator.LessThan, "lt" },
            { FilterOperator.LessThanOrEqual, "le" },
            { FilterOperator.NotEquals, "ne" }
        };

        private readonly IReadOnlyDictionary<string, IBrowsingField> _schemaFields;

        public RestFieldFilterExpressionBuilder(IReadOnlyDictionary<string, IBrowsingField> schemaFields)
        {
            _schemaFields = schemaFields;
        }

        public string GenerateExpression(BaseFilterCriteria criteria)
        {
            var fieldFilter = (FieldFilterCriteria)criteria;
            return GenerateExpression(fieldFilter);
        }

        private string GenerateExpression(FieldFilterCriteria criteria)
        {
            switch (criteria.FilterOperator)
            {
                case FilterOperator.Contains:
                    // Contains puts the value first, as substringof('value', Field), while
                    // BeginsWith puts the field first.
                    return CreateContainsFilterExpression(criteria);
                case FilterOperator.BeginsWith:
                    return CreateBeginsWithFilterExpression(criteria);
                default:
                    return CreateDefaultFilterExpression(criteria);
            }
        }

        private string CreateContainsFilterExpression(FieldFilterCriteria criteria)
        {
            var op = OperatorStringLookup[criteria.FilterOperator];
            // A null value becomes an empty quoted literal.
            var value = EscapeLiteral(criteria.Value?.ToString() ?? "");
            return $"{op}('{value}', {criteria.Field})";
        }

        private string CreateBeginsWithFilterExpression(FieldFilterCriteria criteria)
        {
            var op = OperatorStringLookup[criteria.FilterOperator];
            var value = EscapeLiteral(criteria.Value?.ToString() ?? "");
            return $"{op}({criteria.Field}, '{value}')";
        }

        /// <summary>
        /// Quotes are doubled, and "%", "#", "&amp;" and "+" are percent-encoded so they stay in the query string.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value.Replace("'", "''").EncodeCharactersForResourcePath();
        }

        private string CreateDefaultFilterExpression(FieldFilterCriteria criteria)
        {
            // Schema keys must be lower case because the field name is lowered before lookup; the
            // output still uses the name as given.
            if (!_schemaFields.ContainsKey(criteria.Field.ToLower()))
            {
                throw new ArgumentException($"Field with name {criteria.Field} not found in schema");
            }

            switch (_schemaFields[criteria.Field.ToLower()].TypeAsString)
            {
                case "Boolean":
                    return CreateBooleanFilterExpression(criteria);
                case "Number":
                    return CreateNumberFilterExpression(criteria);
                case "DateTime":
                    return CreateDateFilterExpression(criteria);
                default:
                    // Any other type name, including null, is filtered as quoted text.
                    return CreateTextFilterExpression(criteria);
            }
        }

        private string CreateBooleanFilterExpression(FieldFilterCriteria criteria)
        {
            var op = OperatorStringLookup[criteria.FilterOperator];
            // Only a boxed bool true produces true; null, false, or the string "true" all produce
            // false.
            return criteria.Value is true
                ? $"{criteria.Field} {op} true"
                : $"{criteria.Field} {op} false";
        }

        private string CreateTextFilterExpression(FieldFilterCriteria criteria)
        {
            var op = OperatorStringLookup[criteria.FilterOperator];
            // Convert.ToString returns an empty string for null, so a missing value filters on ''.
            var value = EscapeLiteral(Convert.ToString(criteria.Value) ?? "");
            return $"{criteria.Field} {op} '{value}'";
        }

        private string CreateNumberFilterExpression(FieldFilterCriteria criteria)
        {
            var op = OperatorStringLookup[criteria.FilterOperator];
            // The value is written unquoted using the invariant culture, so 1.5 always comes out
            // as "1.5".
            return FormattableString.Invariant($"{criteria.Field} {op} {criteria.Value}");
        }

        private string CreateDateFilterExpression(FieldFilterCriteria criteria)
        {
            string date;
            switch (criteria.Value)
            {
                case DateTime dt:
                    // Converted to UTC first. FFF drops trailing zero fraction digits, and T and Z
                    // are copied literally.
                    date = string.Format("{0:yyyy-MM-ddTHH:mm:ss.FFFZ}", dt.ToUniversalTime());
                    break;
                // Strings containing "Now" are escaped and quoted as given; any other string or
                // value type throws.
                case string str when str.Contains("Now"):
                    date = EscapeLiteral(str);
                    break;
                default:
                    throw new Exception(
                        $"Unable to parse date filter value {criteria.Value} for field {criteria.Field}");
            }

            var op = OperatorStringLookup[criteria.FilterOperator];
            return $"{criteria.Field} {op} '{date}'";
        }
    }
}
