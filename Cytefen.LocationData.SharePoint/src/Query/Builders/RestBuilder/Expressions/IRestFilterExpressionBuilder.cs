/*
 * REST counterpart of the CAML builder: turns a filter criterion, which may be null, into a filter
 * string that is never null.
 */
using Cytefen.LocationData.Query.Criteria;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Query.Builders.RestBuilder.Expressions
{
    internal interface IRestFilterExpressionBuilder
    {
        [NotNull]
        string GenerateExpression([CanBeNull] [UsedImplicitly] BaseFilterCriteria criteria);
    }
}
