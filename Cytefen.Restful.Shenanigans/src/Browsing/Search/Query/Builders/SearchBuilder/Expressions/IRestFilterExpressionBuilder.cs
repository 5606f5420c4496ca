/*
 * Turns one filter criteria object into a filter expression string; an interface of the same name
 * exists in the Web builder namespace.
 */
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;

namespace Cytefen.Restful.Shenanigans.Browsing.Search.Query.Builders.SearchBuilder.Expressions;

internal interface IRestFilterExpressionBuilder
{
    string GenerateExpression(BaseFilterCriteria criteria);
}
