/*
 * Carries a query as settable properties: a filter tree rooted at one BaseFilterCriteria, selected
 * and refiner fields, ordering, options, free text and a page token. It only holds data, and every
 * property starts null and may stay null.
 */
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.Abstraction.Query;
using System.Collections.Generic;

namespace Cytefen.LocationData.Query
{
    public class LocationDataQuery : IQuery
    {
        // Constructors
        public LocationDataQuery()
        { }

        /// <summary>
        /// Refiners, FreeTextFilter and PageToken have no constructor parameter and are set only
        /// through their properties.
        /// </summary>
        public LocationDataQuery(BaseFilterCriteria filter, IEnumerable<SelectCriteria> select = null, IEnumerable<OrderByCriteria> orderBy = null,
            QueryOptions options = null)
        {
            Filter = filter;
            Select = select;
            OrderBy = orderBy;
            Options = options;
        }

        public BaseFilterCriteria Filter { get; set; } = null;
        public IEnumerable<OrderByCriteria> OrderBy { get; set; } = null;
        public IEnumerable<SelectCriteria> Select { get; set; } = null;
        public IEnumerable<SelectCriteria> Refiners { get; set; } = null;
        public QueryOptions Options { get; set; } = null;
        public string FreeTextFilter { get; set; } = null;
        public string PageToken { get; set; } = null;
    }
}
