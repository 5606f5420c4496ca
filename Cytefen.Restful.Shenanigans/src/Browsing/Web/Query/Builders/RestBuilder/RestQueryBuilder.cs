/*
 * Turns a filter tree, select list, expand list and sort list into one OData query string,
 * checking names against a schema. The schema keys are lower-cased once, and the lowered map is
 * passed to the filter expression builder and the field checks. The pieces are added as filter,
 * select, expand, then orderby, and joined with "&". Any select or sort name missing from the
 * schema throws ArgumentException before anything is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cytefen.Restful.Shenanigans.Browsing.Interfaces;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using Cytefen.Restful.Shenanigans.Browsing.Web.Query.Builders.RestBuilder.Expressions;

namespace Cytefen.Restful.Shenanigans.Browsing.Web.Query.Builders.RestBuilder
{
    internal class RestQueryBuilder
    {
        public static string CreateQuery(RestQuery query,
            IReadOnlyDictionary<string, IBrowsingField> schemaFields)
        {
            // The query must not be null, because its properties are read directly.
            return CreateQuery(schemaFields, query.Filter, query.SelectFields, query.OrderBy);
        }

        public static string CreateQuery(IReadOnlyDictionary<string, IBrowsingField> schemaFields,
            BaseFilterCriteria filter, IReadOnlyList<string> selectFields = null, IReadOnlyList<OrderByCriteria> orderBy = null, IReadOnlyList<string>? expandFields = null)
        {
            // The lookups are case-insensitive because the keys are lowered here. Two schema keys
            // that differ only in case would give the same key, and ToDictionary would then throw.
            var schemaFieldsLower = schemaFields.ToDictionary(k => k.Key.ToLower(), v => v.Value);
            
            var queryPieces = new List<string>();

            if (filter != null)
            {
                var filterExpression = RestFilterExpressionBuilder.BuildFilterExpression(filter, schemaFieldsLower);
                queryPieces.Add($"{RestNames.Filter}={filterExpression}");
            }

            // A null or empty list adds no $select piece. The names are checked but written with
            // the caller's own casing.
            if (selectFields != null && selectFields.Count > 0)
            {
                ValidateSchemaContainsFields(schemaFieldsLower, selectFields.ToArray());
                
                queryPieces.Add($"{RestNames.Select}={string.Join(",", selectFields)}");
            }
            
            // Expand names are passed through without being checked against the schema.
            if (expandFields != null && expandFields.Count > 0)
            {
                queryPieces.Add($"{RestNames.Expand}={string.Join(",", expandFields)}");
            }

            if (orderBy != null && orderBy.Count > 0)
            {
                queryPieces.Add($"{RestNames.OrderBy}={string.Join(",", CreateOrderByFieldList(orderBy, schemaFieldsLower))}");
            }

            // With filter "F", select ["Title","ID"] and no sort, the result is
            // "$filter=F&$select=Title,ID". With no pieces at all, the result is an empty string.
            return string.Join("&", queryPieces);
        }

        /// <summary>
        /// A null query or a null filter yields an empty string instead of a filter expression.
        /// </summary>
        private static string CreateFilter(RestQuery query, IReadOnlyDictionary<string, IBrowsingField> schemaFields)
        {
            if (query?.Filter == null)
            {
                return string.Empty;
            }

            return RestFilterExpressionBuilder.BuildFilterExpression(query.Filter, schemaFields);
        }

        /// <summary>
        /// Each criterion becomes "Name" or "Name desc". For example, Title ascending and Created
        /// descending give "Title" and "Created desc", which are later joined as "Title,Created
        /// desc".
        /// </summary>
        private static IEnumerable<string> CreateOrderByFieldList(IReadOnlyList<OrderByCriteria> orderByList, IReadOnlyDictionary<string, IBrowsingField> schemaFields) 
        {
            return orderByList.Select(c =>
                {
                    ValidateSchemaContainsFields(schemaFields, c.FieldName);
                    
                    string orderText = c.Order == SortOrder.Desc ? $" {RestNames.Desc}" : "";

                    return $"{c.FieldName}{orderText}";
                })
                .ToList();
        }

        /// <summary>
        /// Throws on the first name whose lower-cased form is not a key, so the schema passed in
        /// must already have lower-case keys.
        /// </summary>
        private static void ValidateSchemaContainsFields(IReadOnlyDictionary<string, IBrowsingField> schemaFields, params string[] fields)
        {
            foreach (var field in fields)
            {
                if (!schemaFields.ContainsKey(field.ToLower()))
                {
                    throw new ArgumentException("Field with name " + field + " not found in schema");
                }
            }
        }
    }
}
