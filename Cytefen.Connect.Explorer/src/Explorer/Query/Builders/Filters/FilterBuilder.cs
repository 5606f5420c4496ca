using System.Collections.Generic;
using System.Xml.Linq;
using Cytefen.Connect.Explorer.Query.Builders;
using Cytefen.Connect.Explorer.Query.Builders.Filters;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;

namespace Cytefen.Connect.Explorer.Query.Builders.Filters
{
    ///<summary>
    ///Base class for specifying a filter to apply to the query filterCriteria
    ///</summary>
    class FilterBuilder
    {
        /// <summary>
        /// Builds the filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="fields"></param>
        /// <param name="searchTerm"></param>
        /// <returns></returns>
        public static BaseFilterCriteria BuildFilter(XElement filter, IReadOnlyDictionary<string, IField> fields, string searchTerm)
        {
            // Unlike CreateBaseFilterCriteria, a null filter throws here instead of returning
            // null.
            if (filter == null)
                throw new System.ArgumentException("Unable to build where expression, filter value is null");

            // The factory picks the builder from the element, and combine builders call back into
            // it for each child, so nested XML is built recursively.
            return FilterBuilderFactory.GetBuilder(filter).GenerateExpression(filter, fields, searchTerm);
        }
    }
}
