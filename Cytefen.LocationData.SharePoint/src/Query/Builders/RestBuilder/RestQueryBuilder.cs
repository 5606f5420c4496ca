/*
 * Assembles the REST query-string parameters for a LocationDataQuery. It produces a filter
 * expression, a comma-separated select list and a comma-separated order-by list, taking the
 * parameter names from RestNames. Parts with nothing in them are left out and the rest are joined
 * with "&". A null query yields an empty string.
 */
using System.Collections.Generic;
using System.Linq;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.SharePoint.Query.Builders.RestBuilder.Expressions;
using Cytefen.Restful.Shenanigans.Browsing.Web.Query.Builders.RestBuilder;

namespace Cytefen.LocationData.SharePoint.Query.Builders.RestBuilder
{
    internal class RestQueryBuilder
    {
        public static string CreateFilter(LocationDataQuery query)
        {
            if (query?.Filter != null)
            {
                return FilterExpressionBuilder.BuildFilterExpression(query.Filter);
            }

            return string.Empty;
        }

        public static IEnumerable<string> CreateSelectFieldList(LocationDataQuery query)
        {
            // On a null Select, Count() > 0 evaluates to null > 0, which is false, so null and
            // empty lists both return the empty array.
            if (query != null && query.Select?.Count() > 0)
            {
                return query.Select.Select(c => c.Field.InternalName);
            }

            return new string[0];
        }
        
        public static IEnumerable<string> CreateOrderByFieldList(LocationDataQuery query)
        {
            if (query != null && query.OrderBy?.Count() > 0)
            {
                return query.OrderBy.Select(c =>
                {
                    // Ascending fields get no suffix; any other order gets a space followed by
                    // RestNames.Desc.
                    var sortOrder = (c.Order == SortOrder.Ascending) ? "" : " " + RestNames.Desc;
                    return c.Field.InternalName + sortOrder;
                });
            }

            return new string[0];
        }

        public static string BuildQuery(LocationDataQuery query)
        {
            var builder = new List<string>();

            var filterExpression = CreateFilter(query);
            // ToList runs each lazy projection once, so the Count check and the Join do not
            // enumerate it twice.
            var selectList = CreateSelectFieldList(query).ToList();
            var orderbyList = CreateOrderByFieldList(query).ToList();

            if (!string.IsNullOrEmpty(filterExpression))
            {
                builder.Add(RestNames.Filter + "=" + filterExpression);
            }
            if (selectList.Count > 0)
            {
                builder.Add(RestNames.Select + "=" + string.Join(",", selectList));
            }
            if (orderbyList.Count > 0)
            {
                builder.Add(RestNames.OrderBy + "=" + string.Join(",", orderbyList));
            }

            // Example: a filter plus select fields A and B gives the Filter name, "=expr&", the
            // Select name and "=A,B"; no further encoding happens here.
            return string.Join("&", builder);
        }
    }
}
