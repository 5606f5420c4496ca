/*
 * Picks an expression builder for a criteria by its runtime type. Each call creates a new builder
 * over the same schema dictionary. Field and In criteria share one builder, and any unlisted
 * criteria type throws.
 */
using System;
using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Information.Field;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Query.Builders.CamlBuilder.Expressions
{
    internal class FilterExpressionBuilderFactory
    {
        public static IFilterExpressionBuilder GetBuilder(BaseFilterCriteria criteria, IReadOnlyDictionary<string, FieldInformation> schemaFields)
        {
            switch (criteria)
            {
                // The combine builder calls this factory again for each child, which is how nested
                // criteria recurse.
                case CombineFilterCriteria _:
                    return new CombineFilterExpressionBuilder(schemaFields);
                case FieldFilterCriteria _:
                case InFilterCriteria _:
                    return new FieldFilterExpressionBuilder(schemaFields);
                case IsNotNullFilterCriteria _:
                case IsNullFilterCriteria _:
                    return new NullFilterExpressionBuilder(schemaFields);
                default:
                    throw new Exception($"Criteria type not supported {criteria.GetType()}");
            }
        }
    }
}
