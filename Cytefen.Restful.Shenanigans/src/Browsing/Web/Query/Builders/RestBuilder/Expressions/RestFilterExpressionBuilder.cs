/*
 * Entry point that rejects a null filter with ArgumentException. Any other filter goes to
 * whichever builder the factory picks for its runtime type.
 */
using System;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;

namespace Cytefen.Restful.Shenanigans.Browsing.Web.Query.Builders.RestBuilder.Expressions
{
    internal class RestFilterExpressionBuilder
    {
        public static string BuildFilterExpression(BaseFilterCriteria filter,
            System.Collections.Generic.IReadOnlyDictionary<string, Interfaces.IBrowsingField> schemaFields)
        {
            if (filter == null)
            {
                throw new ArgumentException($"Unable to build where expression, filter value is null");
            }

            return RestFilterExpressionBuilderFactory.GetBuilder(filter, schemaFields).GenerateExpression(filter);
        }
    }
}
