/*
 * Same contract as the search-side interface of the same name: one criteria object in, one filter
 * expression string out.
 */
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;

namespace Cytefen.Restful.Shenanigans.Browsing.Web.Query.Builders.RestBuilder.Expressions;

internal interface IRestFilterExpressionBuilder
{
    string GenerateExpression(BaseFilterCriteria criteria);
}
