/*
 * Turns a LocationDataQuery into a CAML View element. The View holds a paged RowLimit, an optional
 * Scope attribute, a Query element with Where and OrderBy children, and ViewFields from the select
 * list. Filter XML comes from the CAML FilterExpressionBuilder, and order and select criteria each
 * become a FieldRef. A null query gives a View that holds only the paged RowLimit.
 */
using System.Linq;
using System.Xml.Linq;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.SharePoint.Query.Builders.CamlBuilder.Expressions;
using Cytefen.LocationData.Query.Criteria;

namespace Cytefen.LocationData.SharePoint.Query.Builders.CamlBuilder
{
    internal class CamlQueryBuilder
    {
        public static XElement CreatePagedQueryExpression(LocationDataQuery query)
        {
            // Falls back to 30 when the query, its options or the row limit is null.
            var rowLimit = query?.Options?.RowLimit ?? 30;

            var viewExpression = new XElement(CamlNames.View,
            new XElement(CamlNames.RowLimit, new XAttribute(CamlNames.Paged, CamlNames.TrueValue), rowLimit));

            if (query != null)
            {
                if (query.Options?.ViewScope != null)
                {
                    // The scope goes on View itself, written as given; no check is made against
                    // ViewScopes.
                    viewExpression.Add(new XAttribute(CamlNames.Scope, query.Options.ViewScope));
                }
            }

            // Query is added only when there is a filter or an ordering, so an unfiltered,
            // unsorted query carries no empty Query element; the condition also guarantees query
            // is non-null inside.
            if (query?.Filter != null || query?.OrderBy != null)
            {
                var qExpression = new XElement(CamlNames.Query);

                if (query.Filter != null)
                {

                    qExpression.Add(new XElement(CamlNames.Where, FilterExpressionBuilder.BuildFilterExpression(query.Filter)));
                }

                if (query.OrderBy != null)
                {
                    // Only null is tested, so an empty OrderBy sequence still adds an empty
                    // OrderBy element.
                    qExpression.Add(new XElement(CamlNames.OrderBy, query.OrderBy.Select(BuildOrderByExpression)));
                }

                viewExpression.Add(qExpression);
            }

            if (query?.Select != null)
            {
                viewExpression.Add(new XElement(CamlNames.ViewFields, query.Select.Select(BuildSelectExpression)));
            }
            
            return viewExpression;
        }

        private static XElement BuildOrderByExpression(OrderByCriteria orderByCriteria)
        {
            var isAscending = orderByCriteria.Order == SortOrder.Ascending;
            
            return new XElement(CamlNames.FieldRef,
                new XAttribute(CamlNames.Name, orderByCriteria.Field.InternalName),
                new XAttribute(CamlNames.Ascending, isAscending.ToString().ToUpper()));   
        }

        private static XElement BuildSelectExpression(SelectCriteria selectCriteria)
        {
            return new XElement(CamlNames.FieldRef, new XAttribute(CamlNames.Name, selectCriteria.Field.InternalName));
        }
    }
}
