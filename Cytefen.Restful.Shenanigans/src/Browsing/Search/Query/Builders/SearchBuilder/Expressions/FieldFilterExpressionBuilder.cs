/*
 * Renders one field criterion, or a list of accepted values, as a single text condition. A field
 * criterion branches on its operator into one of three shapes: field:operator("value"),
 * field:range(...) with an unquoted bound, or the Contains variant. An in criterion becomes
 * field:"value" conditions joined under or. Every value passes through GetFilterValueAsString, and
 * operator words come from SearchFilterOperators.
 */
using System;
using System.Globalization;
using System.Linq;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;

namespace Cytefen.Restful.Shenanigans.Browsing.Search.Query.Builders.SearchBuilder.Expressions
{
	internal class FieldFilterExpressionBuilder : IRestFilterExpressionBuilder
	{
		/// <summary>
		/// A null criteria reaches the fallback arm and throws NotSupportedException, with the type
		/// printed as empty.
		/// </summary>
		public string GenerateExpression(BaseFilterCriteria criteria)
		{
			return criteria switch
			{
				FieldFilterCriteria fieldFilterCriteria => GenerateExpression(fieldFilterCriteria),
				InFilterCriteria inFilterCriteria => GenerateInExpression(inFilterCriteria),
				_ => throw new NotSupportedException($"Filter criteria type {criteria?.GetType()} not supported")
			};
		}

		private string GenerateExpression(FieldFilterCriteria criteria)
		{
			switch (criteria.FilterOperator)
			{
				case FilterOperator.BeginsWith:
				case FilterOperator.EndsWith:
				case FilterOperator.Equals:
				case FilterOperator.In:
					// Equals on field Title with value x gives Title:equals("x").
					return CreateFilterConditionWithOperator(criteria.FilterOperator, criteria.Field, criteria.Value);

				case FilterOperator.Contains:
					// The only difference from the plain form is the trailing asterisk: Title with
					// report gives Title:string("report*").
					return CreateContainsFilterConditionWithOperator(criteria.FilterOperator, criteria.Field, criteria.Value);

				case FilterOperator.GreaterThanOrEqual:
				case FilterOperator.GreaterThan:
					return CreateGreaterThanRangeFilter(criteria);

				case FilterOperator.LessThan:
				case FilterOperator.LessThanOrEqual:
					return CreateLessThanRangeFilter(criteria);

				// NotEquals and any other operator not listed above end here.
				default:
					throw new ArgumentException($"Not supported search filter operator {criteria.FilterOperator}");
			}
		}

		private string GenerateInExpression(InFilterCriteria inFieldFilterCriteria)
		{
			// Each value becomes a condition without an operator word: field Status with values A
			// and B gives Status:"A" and Status:"B".
			var expressions = inFieldFilterCriteria.Values.Select(v => CreateFilterCondition(inFieldFilterCriteria.Field, v)).ToList();

			// Two or more conditions become or(Status:"A",Status:"B"). One condition is returned
			// bare, and no values give an empty string.
			var result = expressions.Count > 1 ? "or(" + string.Join(",", expressions) + ")" : expressions.FirstOrDefault() ?? "";

			return result;
		}

		private string CreateContainsFilterConditionWithOperator(FilterOperator filterOperator, string fieldName, object value)
		{
			var formattedOperator = SearchFilterOperators.OperatorStringLookup[filterOperator];

			var filterValue = GetFilterValueAsString(value);

			return $"{fieldName}:{formattedOperator}(\"{filterValue}*\")";
		}

		private string CreateFilterConditionWithOperator(FilterOperator filterOperator, string fieldName, object value)
		{
			var formattedOperator = SearchFilterOperators.OperatorStringLookup[filterOperator];

			var filterValue = GetFilterValueAsString(value);

			return $"{fieldName}:{formattedOperator}(\"{filterValue}\")";
		}

		private string CreateFilterCondition(string fieldName, object value)
		{
			var filterValue = GetFilterValueAsString(value);

			return $"{fieldName}:\"{filterValue}\"";
		}

		private string CreateGreaterThanRangeFilter(FieldFilterCriteria criteria)
		{
			var filterValue = GetFilterValueAsString(criteria.Value);

			// GreaterThanOrEqual is the only other operator routed here, so it becomes ge.
			var from = criteria.FilterOperator == FilterOperator.GreaterThan ? "gt" : "ge";

			// GreaterThan with value 10 on Size yields Size:range(10, max, from="gt"). The bound
			// is not wrapped in quotes.
			return $"{criteria.Field}:range({filterValue}, max, from=\"{from}\")";
		}

		private string CreateLessThanRangeFilter(FieldFilterCriteria criteria)
		{
			var filterValue = GetFilterValueAsString(criteria.Value);

			// LessThanOrEqual becomes le. LessThan with value 5 on Size yields Size:range(min, 5,
			// to="lt").
			var to = criteria.FilterOperator == FilterOperator.LessThan ? "lt" : "le";

			return $"{criteria.Field}:range(min, {filterValue}, to=\"{to}\")";
		}

		private string GetFilterValueAsString(object value)
		{
			if (value is DateTime dateTime)
			{
				// ToUniversalTime treats an Unspecified kind as local time. FFF prints up to three
				// fraction digits and drops trailing zeros, so 500 ms prints as .5.
				return $"{dateTime.ToUniversalTime():yyyy-MM-ddTHH:mm:ss.FFFZ}";
			}

			// Values are inserted without escaping, so a quote inside a value ends the quoted
			// literal early. Null becomes an empty string, and numbers are written in the
			// invariant culture, so 1.5 stays "1.5".
			var result = Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;

			return result;
		}
	}
}
