/*
 * Negates a criterion by wrapping its inner expression as not (inner). The inner builder comes
 * from the factory, so any criteria kind can be negated, including another not.
 */
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;

namespace Cytefen.Restful.Shenanigans.Browsing.Search.Query.Builders.SearchBuilder.Expressions
{
	internal class NotFilterExpression : IRestFilterExpressionBuilder
	{		
		public string GenerateExpression(BaseFilterCriteria criteria)
		{
			// The direct cast throws InvalidCastException for anything other than NotCriteria.
			var notFilterCriteria = (NotCriteria) criteria;

			var expressionString = FilterExpressionBuilderFactory.GetBuilder(notFilterCriteria.Criteria)
				.GenerateExpression(notFilterCriteria.Criteria);

			// An inner Title:equals("x") gives not (Title:equals("x")).
			return $"{BooleanOperators.Not} ({expressionString})";
		}

		public static class BooleanOperators
		{
			[SuppressMessage("Naming", "IDE1006:Naming Styles")]
			[NotNull]
			public static string Not = "not";
		}
	}
}
