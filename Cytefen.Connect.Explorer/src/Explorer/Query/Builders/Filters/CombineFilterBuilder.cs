/*
 * Builds an And/Or node of the filter tree from an element whose name is the operator and whose
 * first two children are the operands. Each operand is sent back through FilterBuilderFactory, so
 * nesting recurses to any depth. An operand that comes back null is dropped instead of being
 * combined.
 */
using Cytefen.Connect.Explorer.Query.Builders;
using Cytefen.Connect.Explorer.Query.Builders.Filters;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.Connect.Outlook.VSTOAddIn.Query.Builders.Filters;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Cytefen.Connect.Explorer.Query.Builders.Filters
{
    class CombineFilterBuilder : IFilterBuilder
    {
        /// <summary>
        /// The keys are the member names And and Or, so the combining element must carry exactly
        /// that name. Any other name throws KeyNotFoundException, which this class does not catch.
        /// </summary>
        private static readonly Dictionary<string, CombineOperator> OperatorStringLookup = new Dictionary<string, CombineOperator>()
        {
            { nameof(Modal.FilterCriteriaModal.And), CombineOperator.And },
            { nameof(Modal.FilterCriteriaModal.Or), CombineOperator.Or }
        };

        public BaseFilterCriteria GenerateExpression(XElement criteria, IReadOnlyDictionary<string, IField> fields, string searchTerm = "")
        {
            return GenerateFilterExpression(criteria, fields, searchTerm);
        }

        /// <summary>
        /// Needs at least two child elements; any children after the second are ignored. For
        /// example, if an And has a right operand that is a field filter with no Value and the
        /// search term is empty, the right side is null and the left criteria are returned alone.
        /// If both sides are null, the whole node is null.
        /// </summary>
        public BaseFilterCriteria GenerateFilterExpression(XElement criteria, IReadOnlyDictionary<string, IField> fields, string searchTerm = "")
        {
            List<XElement> combineXElements = criteria.Elements().ToList();
            XElement firstXelement = combineXElements[0];
            BaseFilterCriteria leftCriteria = FilterBuilderFactory.GetBuilder(firstXelement).GenerateExpression(firstXelement, fields, searchTerm);
            CombineOperator combineOperator = OperatorStringLookup[criteria.Name.ToString()];
            XElement secondXelement = combineXElements[1];
            BaseFilterCriteria rightCriteria = FilterBuilderFactory.GetBuilder(secondXelement).GenerateExpression(secondXelement, fields, searchTerm);
            BaseFilterCriteria baseFilterCriteria = null;
            if (leftCriteria != null && rightCriteria != null)
            {
                baseFilterCriteria = new CombineFilterCriteria(combineOperator, leftCriteria, rightCriteria);
            }
            else if (leftCriteria != null && rightCriteria == null)
            {
                baseFilterCriteria = leftCriteria;
            }
            else if (leftCriteria == null && rightCriteria != null)
            {
                baseFilterCriteria = rightCriteria;
            }
            return baseFilterCriteria;
        }
    }
}
