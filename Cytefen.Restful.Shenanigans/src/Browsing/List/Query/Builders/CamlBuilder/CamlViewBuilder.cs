using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Restful.Shenanigans.Browsing.List.Query.Builders.CamlBuilder.Expressions;
using Cytefen.Restful.Shenanigans.Browsing.Query;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;
using Cytefen.Restful.Shenanigans.Information.Field;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Query.Builders.CamlBuilder
{
    /// <summary>
    ///     Represents a Collaborative Application Markup Language View
    /// </summary>
    /// <remarks>
    ///     https://msdn.microsoft.com/en-us/library/aa979590.aspx
    ///     https://msdn.microsoft.com/en-us/library/aa979593(v=office.12).aspx
    /// </remarks>
    internal class CamlViewBuilder
    {
        /// <summary>
        ///     Creates an XElement view from the provided ViewQuery for SharePoint REST Api calls
        /// </summary>
        /// <param name="schemaFields">
        ///     The fields for the list or library being queried. Used to generate et the internal
        ///     name and field type
        /// </param>
        /// <param name="query">The ViewQuery from which the view should be created</param>
        /// <returns>A new XElement representing the View</returns>
        public static XElement CreateView(
            IReadOnlyDictionary<string, FieldInformation> schemaFields,
            ViewQuery query
        )
        {
            if (schemaFields == null) throw new ArgumentNullException(nameof(schemaFields));
            if (query == null) throw new ArgumentNullException(nameof(query));

            // A null Options falls back to a page size of 30 and the default scope, so every view
            // built through this overload is paged.
            return CreateView(
                schemaFields,
                query.Filter,
                query.SelectFields,
                query.OrderBy,
                query?.Options?.PageSize ?? 30,
                query.Options?.ViewScope ?? ListViewScopes.DefaultValue
            );
        }

        /// <summary>
        ///     Creates an XElement view to for use in SharePoint REST Api calls
        ///     https://msdn.microsoft.com/en-us/library/aa979590.aspx
        /// </summary>
        /// <param name="schemaFields">The fields for the list or library being queried. Used to generate et the internal name and field type </param>
        /// <param name="filter">Filter to be applied to the View</param>
        /// <param name="selectFields">List of fields to be returned</param>
        /// <param name="orderBy">List of delegates that will be applied to sort or filter the output view</param>
        /// <param name="rowLimit">Maximum number of rows the view can return</param>
        /// <param name="scope">Indicates the scope of the View.</param>
        /// <returns>A new XElement representing the View</returns>
        public static XElement CreateView(
            IReadOnlyDictionary<string, FieldInformation> schemaFields,
            BaseFilterCriteria filter = null,
            IReadOnlyList<string> selectFields = null,
            IReadOnlyList<OrderByCriteria> orderBy = null,
            int? rowLimit = null,
            ListViewScopes scope = ListViewScopes.DefaultValue
        )
        {
            if (schemaFields == null) throw new ArgumentNullException(nameof(schemaFields));

            // Scope is written even when it is the default value, so the root element always
            // carries one attribute.
            var viewElement = new XElement(CamlNames.View, new XAttribute(CamlNames.Scope, scope));
            // With no row limit the view has no RowLimit element and paging is left to the caller.
            if (rowLimit != null)
                viewElement.Add(new XElement(CamlNames.RowLimit, new XAttribute(CamlNames.Paged, CamlNames.TrueValue), rowLimit));
            // An empty orderBy list still produces an empty Query element when no filter is given,
            // because only null is checked here.
            if (filter != null || orderBy != null)
            {
                var queryElement = new XElement(CamlNames.Query);
                // The filter is turned into CAML by the builder chosen for its criteria type;
                // unknown field names raise ArgumentException there.
                if (filter != null)
                    queryElement.Add(new XElement(CamlNames.Where, FilterExpressionBuilder.BuildFilterExpression(filter, schemaFields)));
                // Sort order follows list order, so the first criterion is the primary sort key.
                if (orderBy != null && orderBy.Count > 0)
                    queryElement.Add(new XElement(CamlNames.OrderBy, orderBy.Select(BuildOrderByExpression)));
                viewElement.Add(queryElement);
            }

            // With no select fields the ViewFields element is left out entirely.
            if (selectFields != null && selectFields.Count > 0)
                viewElement.Add(new XElement(CamlNames.ViewFields, selectFields.Select(BuildSelectExpression)));

            return viewElement;
        }

        /// <summary>
        /// CAML expects the Ascending attribute as TRUE or FALSE, so the bool text is upper-cased.
        /// Any order other than Asc becomes FALSE.
        /// </summary>
        private static XElement BuildOrderByExpression(OrderByCriteria orderByCriteria)
        {
            var direction = orderByCriteria.Order == SortOrder.Asc;

            return new XElement(CamlNames.FieldRef,
                new XAttribute(CamlNames.Name, orderByCriteria.FieldName),
                new XAttribute(CamlNames.Ascending, direction.ToString().ToUpper())
            );
        }

        /// <summary>
        /// The field name is written as given, without a schema lookup, so it must already be the
        /// internal name.
        /// </summary>
        private static XElement BuildSelectExpression(string field)
        {
            return new XElement(CamlNames.FieldRef,
                new XAttribute(CamlNames.Name, field)
            );
        }
    }
}
