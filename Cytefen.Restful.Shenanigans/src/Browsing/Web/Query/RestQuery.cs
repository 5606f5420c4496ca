/*
 * Holds the optional filter, select list and sort list for a browse request. The operations
 * provider reads these values to build the REST query.
 */
using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;

namespace Cytefen.Restful.Shenanigans.Browsing.Web.Query
{
    public class RestQuery
    {
        /// <summary>
        /// Leaves Filter, OrderBy and SelectFields all null, which the operations provider treats
        /// as no extra criteria.
        /// </summary>
        public RestQuery()
        {
        }

        public RestQuery(BaseFilterCriteria filter, IReadOnlyList<string>? selectFields = null,
            IReadOnlyList<OrderByCriteria>? orderBy = null)
        {
            Filter = filter;
            SelectFields = selectFields;
            OrderBy = orderBy;
        }
        
        public BaseFilterCriteria Filter { get; set; }

        public IReadOnlyList<OrderByCriteria>? OrderBy { get; set; }

        public IReadOnlyList<string>? SelectFields { get; set; }
    }
}
