/*
 * Builds the sort part of a list URL query string from a field name and a sort direction, given
 * either directly or through an OrderByCriteria.
 */
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Query.Builders.FilterUrlBuilder
{
    internal class UrlOrderByBuilder
    {
        public static string CreateUrlOrderByFilter(
            string fieldName,
            SortOrder order = SortOrder.Asc)
        {
            // The enum is formatted by its name, so ("Title", SortOrder.Desc) gives
            // "SortField=Title&SortDir=Desc".
            return $"{SortNames.SortField}={fieldName}&{SortNames.SortDir}={order}";
        }

        public static string CreateUrlOrderByFilter(
            OrderByCriteria orderByCriteria)
        {
            return CreateUrlOrderByFilter(
                orderByCriteria.FieldName, orderByCriteria.Order);
        }

        internal class SortNames
        {
            public const string SortDir   = "SortDir";
            public const string SortField = "SortField";
        }
    }
}
