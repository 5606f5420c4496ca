/*
 * Holds a caller's search request. SearchQueryBuilder reads it, substitutes defaults for unset
 * options, and renders Filter into a refinement filter.
 */
namespace Cytefen.Restful.Shenanigans.Browsing.Search.Query.Builders.SearchBuilder
{
	using System.Collections.Generic;
	using JetBrains.Annotations;
	using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;

	public class SearchQuery
	{
		[CanBeNull]
		public BaseFilterCriteria Filter { get; set; }

		[CanBeNull]
		public IReadOnlyList<OrderByCriteria>? OrderBy { get; set; }

		[CanBeNull]
		public IReadOnlyList<string>? SelectFields { get; set; }

		[CanBeNull]
		public IReadOnlyList<string>? SelectRefiners { get; set; }

		[CanBeNull]
		public string? FreeTextFilter { get; set; }

		/// <summary>
		/// When null, the builder asks for 50 rows.
		/// </summary>
		public int? PageSize { get; set; }

		/// <summary>
		/// Passed through unchanged, so null stays null.
		/// </summary>
		public bool? TrimDuplicates { get; set; }
	}
}
