/*
 * Holds the parts of a list query: a filter, the fields to select, the sort order, and the paging
 * and scope options.
 */
using System.Collections.Generic;
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Query
{
    public class ViewQuery
    {
        public ViewQuery() { }
        /// <summary>
        /// Omitted arguments stay null, and the parameterless constructor leaves all four
        /// properties null, including Filter.
        /// </summary>
        public ViewQuery(
            BaseFilterCriteria filter,
            IReadOnlyList<string> selectFields = null,
            IReadOnlyList<OrderByCriteria> orderBy = null,
            QueryOptions options = null)
        {
            Filter = filter;
            SelectFields = selectFields;
            OrderBy = orderBy;
            Options = options;
        }

        public BaseFilterCriteria Filter { get; set; }

        public IReadOnlyList<OrderByCriteria> OrderBy { get; set; }

        public IReadOnlyList<string> SelectFields { get; set; }

        public QueryOptions Options { get; set; }
    }
}
