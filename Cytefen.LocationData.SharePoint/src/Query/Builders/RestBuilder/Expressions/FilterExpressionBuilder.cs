/*
 * Entry point for REST filter text. It rejects a null filter with ArgumentException, then has the
 * factory pick a builder for the criterion's runtime type and returns that builder's string.
 */
using System;
using Cytefen.LocationData.Query.Criteria;

namespace Cytefen.LocationData.SharePoint.Query.Builders.RestBuilder.Expressions
{
    internal class FilterExpressionBuilder 
    {

        public static string BuildFilterExpression(BaseFilterCriteria filter)
        {
            if (filter == null)
            {
                throw new ArgumentException("Unable to build where expression, filter value is null");
            }

            var builder = FilterExpressionBuilderFactory.GetBuilder(filter);

            return builder.GenerateExpression(filter);
        }
    }
}
