/*
 * Builds one query criterion from grid filters. Each FilterData whose Member names a known field
 * becomes a field criterion with its operator translated, and several results are joined with And.
 */
using System.Collections.Generic;
using System.Linq;
using Cytefen.Connect.ViewModel.TelerikTools;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query.Criteria;
using Telerik.Windows.Data;

namespace Cytefen.Connect.ViewModel
{
    public class QueryBuilder
    {
        public static BaseFilterCriteria CreateBaseFilterCriteria(List<FilterData> filters, IDictionary<string, IField> fields)
        {
            // Null means no filter, both for no input and when every filter is dropped below.
            if (filters == null || filters.Count == 0)
            {
                return null;
            }

            // Filters whose Member is not a key of fields are dropped without error.
            BaseFilterCriteria[] criteria = filters
                .Select(filter => CreateRecursive(filter, fields))
                .Where(criterion => criterion != null)
                .ToArray();

            if (criteria.Length == 0)
            {
                return null;
            }

            if (criteria.Length > 1)
            {
                // For example, three surviving filters become one CombineFilterCriteria joining
                // all three with And. A single one is returned unwrapped below.
                return new CombineFilterCriteria(Operators.TelerikToCytefenCombineOperator[FilterCompositionLogicalOperator.And], criteria);
            }

            return criteria.First();
        }

        private static BaseFilterCriteria CreateRecursive(FilterData filter, IDictionary<string, IField> fields)
        {
            // The operator is looked up before the member. A Telerik operator missing from the
            // table therefore throws KeyNotFoundException even when the member is unknown.
            var filterOperator = Operators.TelerikToCytefenFilterOperator[filter.Operator];
            IField field;
            if (fields.TryGetValue(filter.Member, out field))
            {
                return new FieldFilterCriteria(field, filterOperator, filter.Value);
            }
            return null;
        }
    }

    public class FilterData
    {
        public string Member { get; set; }

        public object Value { get; set; }

        public Telerik.Windows.Data.FilterOperator Operator { get; set; }
    }
}
