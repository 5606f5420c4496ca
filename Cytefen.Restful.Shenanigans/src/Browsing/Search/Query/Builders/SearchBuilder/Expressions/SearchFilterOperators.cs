/*
 * Maps filter operators to the word written before the parenthesised value. Only BeginsWith,
 * EndsWith, Equals and Contains reach this table, since range operators build their own text.
 */
using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;

namespace Cytefen.Restful.Shenanigans.Browsing.Search.Query.Builders.SearchBuilder.Expressions
{
	internal class SearchFilterOperators
	{
		public static readonly Dictionary<FilterOperator, string> OperatorStringLookup = new()
		{
			{FilterOperator.BeginsWith, "starts-with"},
			{FilterOperator.EndsWith, "ends-with"},
			{FilterOperator.Equals, "equals"},
			{FilterOperator.Contains, "string"},
			{FilterOperator.GreaterThanOrEqual, ">="},
			{FilterOperator.GreaterThan, ">"},
			{FilterOperator.LessThan, "<"},
			{FilterOperator.LessThanOrEqual, "<="}
		};
	}
}
