/*
 * Renders a combined filter as nested, left-grouped binary expressions joined by "and" or "or".
 * Each child goes to whichever builder the factory picks, so nested combinations recurse back
 * through this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cytefen.Restful.Shenanigans.Browsing.Interfaces;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;

namespace Cytefen.Restful.Shenanigans.Browsing.Web.Query.Builders.RestBuilder.Expressions
{
    internal class RestCombineFilterExpressionBuilder : IRestFilterExpressionBuilder
    {
        private readonly IReadOnlyDictionary<string, IBrowsingField> _schemaFields;

        /// <summary>
        /// Any CombineOperator value other than these two throws KeyNotFoundException when looked
        /// up.
        /// </summary>
        private static readonly Dictionary<CombineOperator, string> OperatorStringLookup = new()
        {
            { CombineOperator.And, "and" },
            { CombineOperator.Or, "or" }
        };

        public RestCombineFilterExpressionBuilder(IReadOnlyDictionary<string, IBrowsingField> schemaFields)
        {
            _schemaFields = schemaFields;
        }

        public string GenerateExpression(BaseFilterCriteria criteria)
        {
            return GenerateFilterExpression((CombineFilterCriteria)criteria);
        }
        
        private Stack<BaseFilterCriteria> FromArrayToStackReversed(BaseFilterCriteria[] array)
        {
            var stack = new Stack<BaseFilterCriteria>();
            // Pushing in reverse makes the first array element pop first: [a, b, c] is pushed as
            // c, b, a and popped as a, b, c.
            foreach (var item in array.Reverse())
            {
                stack.Push(item);
            }

            return stack;
        }

        /// <summary>
        ///     Create a sort of tree, where the first filter is left most and the resulting is right most
        ///     <example>e.g. ((filter1 eq "" and  filter2 eq "") and filter3 eq "")</example>
        /// </summary>
        public string GenerateFilterExpression(CombineFilterCriteria criteria)
        {
            var stackCopy = FromArrayToStackReversed(criteria.FilterCriteria);

            // An empty FilterCriteria array makes Pop throw InvalidOperationException; a single
            // child is returned without parentheses.
            var firstItem = stackCopy.Pop();
            var expression = RestFilterExpressionBuilderFactory.GetBuilder(firstItem, _schemaFields).GenerateExpression(firstItem);
            var outerOperator = OperatorStringLookup[criteria.CombineOperator];
            while (stackCopy.Count > 0)
            {
                var item = stackCopy.Pop();
                var leftExpression = RestFilterExpressionBuilderFactory.GetBuilder(item, _schemaFields).GenerateExpression(item);
                // Each later child wraps everything built so far, so [a, b, c] with And gives "((a
                // and b) and c)".
                expression = $"({expression} {outerOperator} {leftExpression})";
            }

            return expression;
        }
    }
}
