/*
 * Chooses the CAML builder for a criterion by its runtime type and creates a new one on each call.
 * Combines get the combine builder, while field and lookup-field filters get the field builder.
 * Any other type throws, and a null criteria throws NullReferenceException while the message is
 * built.
 */
using Cytefen.LocationData.Query.Criteria;

namespace Cytefen.LocationData.SharePoint.Query.Builders.CamlBuilder.Expressions
{
    internal class FilterExpressionBuilderFactory
    {
        public static IFilterExpressionBuilder GetBuilder(BaseFilterCriteria criteria)
        {
            if (criteria is CombineFilterCriteria)
            {
                return new CombineFilterExpressionBuilder();
            }

            if (criteria is FieldFilterCriteria || criteria is LookupFieldFilterCriteria)
            {
                return new FieldFilterExpressionBuilder();
            }

            throw new System.Exception($"Criteria type not supported {criteria.GetType()}");
        }
    }
}
