/*
 * Folds a combine criterion's child filters into nested CAML And or Or elements. Each child is
 * rendered by whichever builder the factory picks, so combines can nest inside combines. Children
 * are joined left to right, two operands per element: A, B and C under And become And(And(A, B),
 * C).
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.SharePoint.Query.Builders.CamlBuilder;

namespace Cytefen.LocationData.SharePoint.Query.Builders.CamlBuilder.Expressions
{
    internal class CombineFilterExpressionBuilder : IFilterExpressionBuilder
    {
        public XElement GenerateExpression(BaseFilterCriteria criteria)
        {
            return GenerateFilterExpression((CombineFilterCriteria) criteria);
        }

        /// <summary>
        /// Reversing before pushing puts the first array item on top, so popping returns the items
        /// in their original order.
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


        public XElement GenerateFilterExpression(CombineFilterCriteria criteria)
        {
            var filters = FromArrayToStackReversed(criteria.FilterCriteria);

            // An empty FilterCriteria array makes this Pop throw InvalidOperationException; a
            // single child is returned alone, with no And or Or wrapper.
            var initialExpressionFilter = filters.Pop();

            var operation =
                    FilterExpressionBuilderFactory.GetBuilder(initialExpressionFilter)
                        .GenerateExpression(initialExpressionFilter);

            // An operator missing from the table throws KeyNotFoundException here, after the first
            // child has already been built.
            var op = OperatorStringLookup[criteria.CombineOperator];

            while (filters.Count > 0)
            {
                var filter = filters.Pop();

                var expression =
                    FilterExpressionBuilderFactory.GetBuilder(filter).GenerateExpression(filter);

                operation = new XElement(op, operation, expression);
            }

            return operation;
        }

        private static readonly Dictionary<CombineOperator, string> OperatorStringLookup = new Dictionary
            <CombineOperator, string>
        {
            {CombineOperator.And, "And"},
            {CombineOperator.Or, "Or"}
        };
    }
}
