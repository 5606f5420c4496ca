/*
 * Turns a combined criteria node into one nested prefix expression. It asks
 * FilterExpressionBuilderFactory for a builder for each child and folds the results under a single
 * and or or, so nested combine, not and field criteria recurse through the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;

namespace Cytefen.Restful.Shenanigans.Browsing.Search.Query.Builders.SearchBuilder.Expressions
{
	internal class CombineFilterExpressionBuilder : IRestFilterExpressionBuilder
	{		
		private static readonly Dictionary<CombineOperator, string> OperatorStringLookup = new()
		{
			{ CombineOperator.And, "and" },
			{ CombineOperator.Or, "or" },
		};

		public string GenerateExpression(BaseFilterCriteria criteria)
		{
			return GenerateFilterExpression((CombineFilterCriteria)criteria);
		}

		/// <summary>
		/// Reversing before pushing makes the pops come back in the array's original order.
		/// </summary>
		private Stack<BaseFilterCriteria> FromArrayToStackReversed(BaseFilterCriteria[] array)
		{
			var stack = new Stack<BaseFilterCriteria>();

			foreach (var item in array.Reverse())
			{
				stack.Push(item);
			}

			return stack;
		}

		public string GenerateFilterExpression(CombineFilterCriteria criteria)
		{
			var stack = FromArrayToStackReversed(criteria.FilterCriteria);

			// An empty FilterCriteria array makes this Pop throw InvalidOperationException.
			var criteriaOne = stack.Pop();

			var valueOne = FilterExpressionBuilderFactory.GetBuilder(criteriaOne).GenerateExpression(criteriaOne);

			// Any operator other than And or Or throws KeyNotFoundException here.
			var combineOperator = OperatorStringLookup[criteria.CombineOperator];

			while (stack.Count > 0)
			{
				var criteriaTwo = stack.Pop();

				var valueTwo = FilterExpressionBuilderFactory.GetBuilder(criteriaTwo).GenerateExpression(criteriaTwo);

				// The fold runs left to right: children A, B, C with And give and (and (A, B), C).
				// A single child is returned as it is.
				valueOne = $"{combineOperator} ({valueOne}, {valueTwo})";
			}

			return valueOne;
		}
	}
}
