/*
 * Contract for turning a filter criterion, which may be null, into a CAML XML element;
 * implementations must return a non-null element even then.
 */
using System.Xml.Linq;
using Cytefen.LocationData.Query.Criteria;
using JetBrains.Annotations;

namespace Cytefen.LocationData.SharePoint.Query.Builders.CamlBuilder.Expressions
{
    internal interface IFilterExpressionBuilder
    {
        [NotNull]
        XElement GenerateExpression([CanBeNull] [UsedImplicitly] BaseFilterCriteria criteria);
    }
}
