/*
 * Turns a list of grid filter conditions into one query criterion over known fields, joining
 * several with the And operator.
 */
using System.Collections.Generic;
using System.Linq;
using Cytefen.LocationData.Abstraction.Schema;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query.Criteria;
using static Cytefen.Connect.Outlook.VSTOAddIn.ViewModel.TelerikTools.Operators;

namespace Cytefen.Connect.Outlook.VSTOAddIn.ViewModel
{
    public class QueryBuilder
    {
        public static BaseFilterCriteria CreateBaseFilterCriteria(List<FilterData> filters, IDictionary<string, IField> fields)
        {
            if (filters == null || filters.Count == 0)
            {
                return null;
            }
            // Conditions whose Member is not a key in fields become null and are dropped; example:
            // three filters, one on an unknown member, give two criteria joined by And, and a
            // single survivor is returned unwrapped. Null or empty input, or no survivors, returns
            // null.
            var criteriaList = filters.Select(f => { return CreateRecursive(f, fields); }).Where(f => f != null).ToArray();

            BaseFilterCriteria criteria = null;

            if (criteriaList.Length == 0)
            {
                return null;
            }

            if (criteriaList.Length > 1)
            {
                criteria = new CombineFilterCriteria(TelerikToCytefenCombineOperator[Telerik.Windows.Data.FilterCompositionLogicalOperator.And], criteriaList);
            }
            else
            {
                criteria = criteriaList.First();
            }
            return criteria;
        }

        private static BaseFilterCriteria CreateRecursive(FilterData filter, IDictionary<string, IField> fields)
        {
            // The operator is mapped before the field lookup, so it is mapped even for conditions
            // that are then dropped.
            var cytefenOperator = TelerikToCytefenFilterOperator[filter.Operator];

            if (fields.TryGetValue(filter.Member, out IField field))
            {
                return new FieldFilterCriteria(field, cytefenOperator, filter.Value);
            }

            return null;
        }
    }
}
