/*
 * Converts a SearchQuery into InformationSearch query properties and fills each unset option with
 * a default. The row limit defaults to 50, and blank free text becomes the match-all *. The select
 * list always starts with the required fields. A filter tree, when present, is rendered by
 * FilterExpressionBuilder into one refinement filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using InformationSearch = Cytefen.Restful.Shenanigans.Information.Search;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using Cytefen.Restful.Shenanigans.Browsing.Search.Query.Builders.SearchBuilder.Expressions;

namespace Cytefen.Restful.Shenanigans.Browsing.Search.Query.Builders.SearchBuilder
{
	internal class SearchQueryBuilder
	{		
		/// <summary>
		/// These are selected whatever the caller asks for, and they come first in the select list.
		/// </summary>
		public static readonly string[] RequiredFields = new[]
		{
			"Path",
			"IsContainer",
			"contentclass",
			"DocId",
			"DefaultEncodingURL"
		};

		/// <summary>
		/// Used when the query's SelectFields is null or empty.
		/// </summary>
		public static readonly string[] DefaultFields = new[]
		{
			"Title",
			"Created",
			"CreatedBy",
			"LastModifiedTime",
			"ModifiedBy",
			"ContactPerson",
			"ContactPersonCompany",
			"DocumentType"
		};

		/// <summary>
		/// Used only when SelectRefiners is null. An empty list is kept, so it requests no
		/// refiners.
		/// </summary>
		public static readonly string[] DefaultRefiners = new[]
		{
			"LastModifiedTime",
			"ModifiedBy",
			"ContactPerson",
			"ContactPersonCompany",
			"DocumentType",
			"CytefenParentFolderElements"
		};

		public static InformationSearch.SearchQuery.SearchQueryProperties CreatePagedSearchExpression(SearchQuery query)
		{
			var searchExpressionProperties = new InformationSearch.SearchQuery.SearchQueryProperties
			{
				RowLimit = query.PageSize ?? 50,
				QueryText = string.IsNullOrWhiteSpace(query.FreeTextFilter) ? "*" : query.FreeTextFilter,
				SelectProperties = CreateSelectAndRequiredFieldList(query),
				SortList = CreateOrderByFieldList(query),
				Refiners = CreateRefinersFieldList(query),
				TrimDuplicates = query.TrimDuplicates
			};

			// Without a filter, RefinementFilters is left unset.
			if (query.Filter == null)
			{
				return searchExpressionProperties;
			}

			var filterExpression = FilterExpressionBuilder.BuildFilterExpression(query.Filter);

			searchExpressionProperties.RefinementFilters = new[] {filterExpression};

			return searchExpressionProperties;
		}

		private static IReadOnlyList<string> CreateSelectAndRequiredFieldList(SearchQuery query)
		{
			var selectFields = CreateSelectFieldList(query);

			// Distinct keeps the first spelling it meets, so the required names win. Selecting
			// path and Title gives Path, IsContainer, contentclass, DocId, DefaultEncodingURL,
			// Title.
			selectFields = RequiredFields.Concat(selectFields).Distinct(StringComparer.CurrentCultureIgnoreCase).ToArray();

			return selectFields;
		}

		public static IReadOnlyList<string> CreateSelectFieldList(SearchQuery query)
		{
			// Both a null query and an empty list fall through to DefaultFields.
			if (query?.SelectFields?.Count > 0)
			{
				return query.SelectFields;
			}

			return DefaultFields;
		}

		private static IEnumerable<string> CreateRefinersFieldList(SearchQuery query)
		{
			return query.SelectRefiners ?? DefaultRefiners;
		}

		private static IEnumerable<InformationSearch.SearchQuery.SortValue>? CreateOrderByFieldList(SearchQuery query)
		{
			var orderbyCriterias = query.OrderBy;

			// Null leaves SortList null, while an empty list gives an empty sort list.
			if (orderbyCriterias == null)
			{
				return null;
			}

			return orderbyCriterias.Select(criteria =>
			{
				// The cast picks the InformationSearch SortOrder member with numeric value 1 for
				// Desc and 0 for every other order.
				var order = (InformationSearch.SearchQuery.SortOrder) (criteria.Order == SortOrder.Desc ? 1 : 0);

				return new InformationSearch.SearchQuery.SortValue
				{
					Order = order,
					Property = criteria.FieldName
				};
			}).ToList();
		}
	}
}
