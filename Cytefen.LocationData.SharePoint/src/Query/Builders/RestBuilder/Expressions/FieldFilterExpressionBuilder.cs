/*
 * Renders one field filter as a REST filter fragment. Contains becomes substringof('value', Field)
 * and BeginsWith becomes startswith(Field, 'value'). Other operators become "Field op value", with
 * the value written according to the field's type: Boolean as true or false, Number unquoted,
 * DateTime as quoted UTC text, and anything else as quoted, escaped text. The table has no IsNull
 * or IsNotNull entries, so those operators throw KeyNotFoundException.
 */
using System.Collections.Generic;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.Restful.Shenanigans.Tools;


namespace Cytefen.LocationData.SharePoint.Query.Builders.RestBuilder.Expressions
{
    internal class FieldFilterExpressionBuilder : IRestFilterExpressionBuilder
    {
        public string GenerateExpression(BaseFilterCriteria criteria)
        {
            // A direct cast, so a criterion of any other type, such as a lookup filter that does
            // not derive from FieldFilterCriteria, throws InvalidCastException.
            var fieldFilterCriteria = (FieldFilterCriteria) criteria;

            return GenerateExpression(fieldFilterCriteria);
        }

        private string GenerateExpression(FieldFilterCriteria criteria)
        {
            if (criteria.FilterOperator == FilterOperator.Contains)
            {
                return CreateContainsFilterExpression(criteria);
            }

            if (criteria.FilterOperator == FilterOperator.BeginsWith)
            {
                var value = EscapeValue(criteria.Value?.ToString() ?? "");
                // Example: BeginsWith "Ab" on Title gives startswith(Title, 'Ab'); the field comes
                // first here, the reverse of substringof.
                return OperatorStringLookup[criteria.FilterOperator] + "(" + criteria.Field.InternalName + ", '" + value + "')";
            }

            return CreateDefaultFilterExpression(criteria);
        }

        /// <summary>
        /// Contains uses function syntax with the value first and the field second, e.g.
        /// substringof('x', Title). Quotes are doubled so a value like O'Neil stays inside the
        /// literal, and "%", "#", "&amp;" and "+" are percent-encoded so they stay in the query string.
        /// </summary>
        private string CreateContainsFilterExpression(FieldFilterCriteria criteria)
        {
            var contains = OperatorStringLookup[criteria.FilterOperator];
            var value = EscapeValue(criteria.Value?.ToString() ?? "");

            return contains + "('" + value + "'" + ", " + criteria.Field.InternalName + ")";
        }

        private string CreateDefaultFilterExpression(FieldFilterCriteria criteria)
        {
            // The type text is read straight from Field, with no ISharePointField cast, and any
            // type text not listed falls through to quoted text.
            switch (criteria.Field.TypeAsString)
            {
                case "Boolean":
                    return CreateBooleanFilterExpression(criteria);
                case "Number":
                    return CreateNumberFilterExpression(criteria);
                case "DateTime":
                    return CreateDateFilterExpression(criteria);
                default:
                    return CreateTextFilterExpression(criteria);
            }
        }

        private string CreateBooleanFilterExpression(FieldFilterCriteria criteria)
        {
            var op = OperatorStringLookup[criteria.FilterOperator];
            // An unboxing cast, so a null or non-bool value throws; true on a field named Done
            // gives "Done eq true".
            var value = (bool)criteria.Value ? "true" : "false";

            return criteria.Field.InternalName + " " + op + " " + value;
        }

        private string CreateTextFilterExpression(FieldFilterCriteria criteria)
        {
            var op = OperatorStringLookup[criteria.FilterOperator];
            // Example: Neq "abc" on Title gives "Title ne 'abc'", and a null value gives empty
            // quotes.
            var value = "'" + EscapeValue(criteria.Value?.ToString() ?? "") + "'";

            return criteria.Field.InternalName + " " + op + " " + value;
        }

        private static string EscapeValue(string value)
        {
            // Quotes are doubled before the encoding extension runs, so that extension sees the
            // doubled quotes.
            return value.Replace("'", "''").EncodeCharactersForResourcePath();
        }

        private string CreateNumberFilterExpression(FieldFilterCriteria criteria)
        {
            var op = OperatorStringLookup[criteria.FilterOperator];

            // The number is written unquoted using the invariant culture, so 1.5 always comes out
            // as "1.5".
            return System.FormattableString.Invariant($"{criteria.Field.InternalName} {op} {criteria.Value}");
        }

        private string CreateDateFilterExpression(FieldFilterCriteria criteria)
        {
            string dateString;

            switch (criteria.Value)
            {
                case System.DateTime dateValue:
                    // As in the CAML builder, ToUniversalTime treats an Unspecified kind as local
                    // time before the Z-suffixed text is written.
                    dateString = $"{dateValue.ToUniversalTime():yyyy-MM-ddTHH:mm:ss.FFFZ}";
                    break;
                case string value when value.Contains("Now"):
                    dateString = value;
                    break;
                default:
                    throw new System.Exception(
                        $"Unable to parse date filter value {criteria.Value} for field {criteria.Field.InternalName}");
            }

            var op = OperatorStringLookup[criteria.FilterOperator];

            // The date text is quoted, unlike numbers, which are written bare.
            return criteria.Field.InternalName + " " + op + " " + "'" + dateString + "'";
        }



        /// <summary>
        /// Maps each operator to its lower-case REST keyword; the unary null operators have no
        /// entry.
        /// </summary>
        private static readonly Dictionary<FilterOperator, string> OperatorStringLookup =
            new Dictionary<FilterOperator, string>
            {
                {FilterOperator.BeginsWith, "startswith"},
                {FilterOperator.Contains, "substringof"},
                {FilterOperator.Eq, "eq"},
                {FilterOperator.Geq, "ge"},
                {FilterOperator.Gt, "gt"},
                {FilterOperator.Lt, "lt"},
                {FilterOperator.Leq, "le"},
                {FilterOperator.Neq, "ne"}
            };

    }
}
