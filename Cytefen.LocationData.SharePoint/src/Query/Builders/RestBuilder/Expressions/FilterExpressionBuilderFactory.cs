/*
 * Chooses the REST builder for a criterion by its runtime type and creates a new one on each call.
 * Combines get the combine builder and field filters the field builder. Any other type throws, and
 * a null criteria throws NullReferenceException while the message is built.
 */
using Cytefen.LocationData.Query.Criteria;

namespace Cytefen.LocationData.SharePoint.Query.Builders.RestBuilder.Expressions
{
    internal class FilterExpressionBuilderFactory
    {
        public static IRestFilterExpressionBuilder GetBuilder(BaseFilterCriteria criteria)
        {
            if (criteria is CombineFilterCriteria)
            {
                return new CombineFilterExpressionBuilder();
            }

            if (criteria is FieldFilterCriteria)
            {
                return new FieldFilterExpressionBuilder();
            }

            throw new System.Exception($"Criteria type not supported {criteria.GetType()}");
        }
    }
}
