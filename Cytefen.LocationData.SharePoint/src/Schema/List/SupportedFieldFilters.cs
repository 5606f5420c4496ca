using System.Collections.Generic;
using Cytefen.LocationData.Abstraction.Schema.Information;

namespace Cytefen.LocationData.SharePoint.Schema.List
{
	/// <summary>
	/// The CAML comparison operators a list field of a given type can be filtered with.
	/// </summary>
	internal class SupportedFieldFilters
	{
		private static readonly IReadOnlyList<FilterOperator> TextOperators = new[]
		{
			FilterOperator.Equals, FilterOperator.NotEquals, FilterOperator.BeginsWith, FilterOperator.Contains,
			FilterOperator.IsNull, FilterOperator.IsNotNull
		};

		private static readonly IReadOnlyList<FilterOperator> CompareOperators = new[]
		{
			FilterOperator.Equals, FilterOperator.NotEquals, FilterOperator.GreaterThan,
			FilterOperator.GreaterThanOrEqual, FilterOperator.LessThan, FilterOperator.LessThanOrEqual,
			FilterOperator.IsNull, FilterOperator.IsNotNull
		};

		private static readonly IReadOnlyList<FilterOperator> EqualityOperators = new[]
		{
			FilterOperator.Equals, FilterOperator.NotEquals, FilterOperator.IsNull, FilterOperator.IsNotNull
		};

		private static readonly IReadOnlyList<FilterOperator> NoOperators = new FilterOperator[0];

		/// <summary>
		/// Text-like types can also be matched by prefix and substring; numbers and dates can be
		/// compared; lookups, users, choices and booleans only by (in)equality. File content and
		/// computed fields cannot be filtered.
		/// </summary>
		public static IReadOnlyList<FilterOperator> GetFilterOperators(string typeAsString)
		{
			switch (typeAsString)
			{
				case "Text":
				case "Note":
				case "File":
				case "URL":
				case "CytefenLookup":
					return TextOperators;
				case "Number":
				case "Integer":
				case "Decimal":
				case "Double":
				case "Currency":
				case "Counter":
				case "DateTime":
					return CompareOperators;
				case "Boolean":
				case "Choice":
				case "MultiChoice":
				case "Lookup":
				case "LookupMulti":
				case "User":
				case "UserMulti":
				case "TaxonomyFieldType":
				case "TaxonomyFieldTypeMulti":
					return EqualityOperators;
				default:
					return NoOperators;
			}
		}
	}
}
