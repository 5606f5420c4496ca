/*
 * Picks a builder by the node's runtime type. Field and in criteria share one builder, and every
 * call creates a new builder instance.
 */
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;

namespace Cytefen.Restful.Shenanigans.Browsing.Search.Query.Builders.SearchBuilder.Expressions
{
	using System;

	internal class FilterExpressionBuilderFactory
	{		
		public static IRestFilterExpressionBuilder GetBuilder(BaseFilterCriteria criteria) =>
			criteria switch
			{
				CombineFilterCriteria => new CombineFilterExpressionBuilder(),
				FieldFilterCriteria or
					InFilterCriteria => new FieldFilterExpressionBuilder(),
				NotCriteria => new NotFilterExpression(),
				_ => throw new Exception($"Criteria type not supported {criteria.GetType()}")
			};
	}
}
