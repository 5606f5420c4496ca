/*
 * Maps a field type string to the filter operators offered for it. Matching is exact and
 * case-sensitive, unknown types get an empty list, and each call returns a new collection.
 */
using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;

namespace Cytefen.Restful.Shenanigans.Browsing.Search.Schema
{
	internal class SupportedSearchFieldFilterOperators
	{		
		public static IReadOnlyList<FilterOperator> GetByType(string typeAsString) =>
			typeAsString switch
			{
				"Double" or "Number" or "DateTime" => new FilterOperator[]
				{
					FilterOperator.Equals,
					FilterOperator.GreaterThan,
					FilterOperator.GreaterThanOrEqual,
					FilterOperator.LessThan,
					FilterOperator.LessThanOrEqual,
					FilterOperator.In
				},
				"Text" => new FilterOperator[]
				{
					FilterOperator.Equals,
					FilterOperator.NotEquals,
					FilterOperator.Contains,
					FilterOperator.BeginsWith,
					FilterOperator.EndsWith,
					FilterOperator.In
				},
				"Boolean" => new FilterOperator[]
				{
					FilterOperator.Equals
				},
				_ => new List<FilterOperator>()
			};
    }
}
