/*
 * Builds the CAML expression for a CombineFilterCriteria. It generates each child criteria through
 * the builder factory and nests the results left to right under And or Or. A child may itself be a
 * combine criteria, so nested groups are handled by the factory calling back into this class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using Cytefen.Restful.Shenanigans.Information.Field;


namespace Cytefen.Restful.Shenanigans.Browsing.List.Query.Builders.CamlBuilder.Expressions
{
    internal class CombineFilterExpressionBuilder : IFilterExpressionBuilder
    {
        private static readonly Dictionary<CombineOperator, string> OperatorStringLookup = new()
        {
            {CombineOperator.And, "And"},
            {CombineOperator.Or, "Or"}
        };

        private readonly IReadOnlyDictionary<string, FieldInformation> _schemaFields;

        public CombineFilterExpressionBuilder(IReadOnlyDictionary<string, FieldInformation> schemaFields)
        {
            _schemaFields = schemaFields;
        }

        public XElement GenerateExpression(BaseFilterCriteria criteria)
        {
            // The cast throws InvalidCastException if a non-combine criteria is passed in.
            return GenerateFilterExpression((CombineFilterCriteria) criteria);
        }

        /// <summary>
        /// Pushing the items in reverse leaves the first array element on top, so popping yields
        /// them in their original order.
        /// </summary>
        private Stack<BaseFilterCriteria> FromArrayToStackReversed(BaseFilterCriteria[] array)
        {
            var stack = new Stack<BaseFilterCriteria>();
            foreach (var item in array.Reverse())
                stack.Push(item);

            return stack;
        }

        public XElement GenerateFilterExpression(CombineFilterCriteria criteria)
        {
            var filterStack = FromArrayToStackReversed(criteria.FilterCriteria);
            // An empty FilterCriteria array makes this Pop throw InvalidOperationException.
            var top = filterStack.Pop();
            var whereQuery = FilterExpressionBuilderFactory.GetBuilder(top, _schemaFields).GenerateExpression(top);
            var combineElementName = OperatorStringLookup[criteria.CombineOperator];

            while (filterStack.Count > 0)
            {
                var filter = filterStack.Pop();
                var expression = FilterExpressionBuilderFactory.GetBuilder(filter, _schemaFields).GenerateExpression(filter);
                // Each new expression wraps everything built so far. For A, B, C under And the
                // result is And(And(A, B), C), and a single child is returned without any wrapper.
                whereQuery = new XElement(combineElementName,
                    whereQuery,
                    expression);
            }

            return whereQuery;
        }
    }
}
