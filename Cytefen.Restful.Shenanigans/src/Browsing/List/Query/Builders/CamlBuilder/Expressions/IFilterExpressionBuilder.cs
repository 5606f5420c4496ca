/*
 * Contract for turning one filter criteria object into a CAML XML element; neither the argument
 * nor the result may be null.
 */
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Query.Builders.CamlBuilder.Expressions
{
    internal interface IFilterExpressionBuilder
    {
        [NotNull]
        XElement GenerateExpression([NotNull] BaseFilterCriteria criteria);
    }
}
