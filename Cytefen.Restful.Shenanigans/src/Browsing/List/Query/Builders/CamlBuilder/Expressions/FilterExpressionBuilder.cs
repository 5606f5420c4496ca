/*
 * Builds the CAML expression for a whole filter criteria tree. A null filter is rejected with
 * ArgumentException, and otherwise the work goes to the builder the factory picks for the root
 * criteria's type.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using Cytefen.Restful.Shenanigans.Information.Field;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Query.Builders.CamlBuilder.Expressions
{
    internal class FilterExpressionBuilder
    {
        public static XElement BuildFilterExpression(BaseFilterCriteria filter, IReadOnlyDictionary<string, FieldInformation> schemaFields)
        {
            if (filter == null)
            {
                throw new ArgumentException("Unable to build where expression, filter value is null");
            }

            var builder = FilterExpressionBuilderFactory.GetBuilder(filter, schemaFields);
            return builder.GenerateExpression(filter);
        }
    }
}
