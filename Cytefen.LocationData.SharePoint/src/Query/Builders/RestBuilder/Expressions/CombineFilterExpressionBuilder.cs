/*
 * Builds REST filter text for a combine criterion. Each child is rendered through the REST
 * factory, and the results are joined with a lower-case "and" or "or". Children are folded left to
 * right, with each step wrapped in parentheses, so A, B and C under And become "((A and B) and
 * C)". A single child comes back unwrapped.
 */
using System.Collections.Generic;
using System.Linq;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;

namespace Cytefen.LocationData.SharePoint.Query.Builders.RestBuilder.Expressions
{
    internal class CombineFilterExpressionBuilder : IRestFilterExpressionBuilder
    {
        public string GenerateExpression(BaseFilterCriteria criteria)
        {
            return GenerateFilterExpression((CombineFilterCriteria) criteria);
        }

        /// <summary>
        /// Reversing before pushing leaves the first array item on top, so popping returns the
        /// items in their original order.
        /// </summary>
        private Stack<BaseFilterCriteria> FromArrayToStackReversed(BaseFilterCriteria[] array)
        {
            var stack = new Stack<BaseFilterCriteria>();

            foreach (var filter in array.Reverse())
            {
                stack.Push(filter);
            }

            return stack;
        }

        public string GenerateFilterExpression(CombineFilterCriteria criteria)
        {
            var filters = FromArrayToStackReversed(criteria.FilterCriteria);

            // An empty FilterCriteria array makes this Pop throw InvalidOperationException.
            var initialExpressionFilter = filters.Pop();

            var result =
                FilterExpressionBuilderFactory.GetBuilder(initialExpressionFilter)
                    .GenerateExpression(initialExpressionFilter);

            // An operator missing from the table throws KeyNotFoundException.
            var op = OperatorStringLookup[criteria.CombineOperator];

            while (filters.Count > 0)
            {
                var filter = filters.Pop();

                var expression =
                    FilterExpressionBuilderFactory.GetBuilder(filter).GenerateExpression(filter);

                result = "(" + result + " " + op + " " + expression + ")";
                
            }

            return result;
        }

        private static readonly Dictionary<CombineOperator, string> OperatorStringLookup = new Dictionary
            <CombineOperator, string>
        {
            {CombineOperator.And, "and"},
            {CombineOperator.Or, "or"}
        };
    }
}
