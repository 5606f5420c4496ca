/*
 * Chooses a filter builder by the criteria's runtime type and hands each new builder the same
 * schema map. The combine builder calls back here for each child, which is how nested criteria are
 * built.
 */
using System;
using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Browsing.Interfaces;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;

namespace Cytefen.Restful.Shenanigans.Browsing.Web.Query.Builders.RestBuilder.Expressions
{
    internal class RestFilterExpressionBuilderFactory
    {
        public static IRestFilterExpressionBuilder GetBuilder(BaseFilterCriteria criteria,
            IReadOnlyDictionary<string, IBrowsingField> schemaFields)
        {
            switch (criteria)
            {
                case CombineFilterCriteria _:
                    return new RestCombineFilterExpressionBuilder(schemaFields);
                case FieldFilterCriteria _:
                    return new RestFieldFilterExpressionBuilder(schemaFields);
            }

            // Any other BaseFilterCriteria subtype throws here; a null criteria also reaches this
            // line and fails on GetType.
            throw new Exception($"Criteria type not supported {criteria.GetType()}");
        }
    }
}
