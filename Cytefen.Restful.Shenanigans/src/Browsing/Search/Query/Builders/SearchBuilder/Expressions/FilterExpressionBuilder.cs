/*
 * Turns a whole criteria tree into one filter string. It rejects a null root, then hands the root
 * to the factory-chosen builder, which recurses into any children.
 */
using System;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;

namespace Cytefen.Restful.Shenanigans.Browsing.Search.Query.Builders.SearchBuilder.Expressions
{
	internal class FilterExpressionBuilder
	{		
		public static string BuildFilterExpression(BaseFilterCriteria filter)
		{
			// Without this check, a null root would fall to the factory's fallback arm and fail
			// there.
			if (filter == null)
			{
				throw new ArgumentException("Unable to build where expression, filter value is null");
			}

			var restExpressionBuilder = FilterExpressionBuilderFactory.GetBuilder(filter);

			var expressionString = restExpressionBuilder.GenerateExpression(filter);

			return expressionString;
		}
	}
}
