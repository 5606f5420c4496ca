/*
 * Builds a single field comparison from an element named after its operator, which holds a Field
 * child with a Name attribute and an optional Value child. The value is taken from the XML when
 * present and from the search term otherwise. A condition with no usable value is dropped by
 * returning null. Any failure is logged and also returns null, so a bad leaf vanishes from the
 * combined filter instead of failing the whole query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cytefen.Connect.Explorer.Query.Builders;
using Cytefen.Connect.Explorer.Query.Builders.Filters;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.Connect.Outlook.VSTOAddIn.Query.Builders.Filters;
using Cytefen.Connect.Controllers.DataSource.Getters;
using Cytefen.Connect.LoggerHelp;
using Microsoft.Extensions.Logging;
using Cytefen.Connect.Explorer.Modal;

namespace Cytefen.Connect.Explorer.Query.Builders.Filters
{
    class FieldFilterBuilder : IFilterBuilder
    {
        // ILogger implementtion
        private static readonly ILogger Logger = SerilogLogger.CreateLogger<FieldFilterBuilder>();
        /// <summary>
        /// Maps the operator element's name, for example Geq, to its FilterOperator. A name not
        /// listed here throws and ends in the catch block.
        /// </summary>
        private static readonly Dictionary<string, FilterOperator> OperatorStringLookup = new Dictionary<string, FilterOperator>()
        {
            { nameof(FilterCriteriaModal.BeginsWith), FilterOperator.BeginsWith },
            { nameof(FilterCriteriaModal.Contains), FilterOperator.Contains },
            { nameof(FilterCriteriaModal.Eq), FilterOperator.Eq },
            { nameof(FilterCriteriaModal.Geq), FilterOperator.Geq },
            { nameof(FilterCriteriaModal.Gt), FilterOperator.Gt },
            { nameof(FilterCriteriaModal.IsNotNull), FilterOperator.IsNotNull },
            { nameof(FilterCriteriaModal.IsNull), FilterOperator.IsNull },
            { nameof(FilterCriteriaModal.Lt), FilterOperator.Lt },
            { nameof(FilterCriteriaModal.Leq), FilterOperator.Leq },
            { nameof(FilterCriteriaModal.Neq), FilterOperator.Neq }
        };

        public BaseFilterCriteria GenerateExpression(XElement criteria, IReadOnlyDictionary<string, IField> fields, string searchTerm)
        {
            try
            {
                FilterOperator filter = OperatorStringLookup[criteria.Name.ToString()];
                string fieldName = criteria.Element("Field")?.Attribute("Name")?.Value;

                // Value sources are tried in this order. First, a Getter child is evaluated
                // synchronously by blocking on GetValueAsync(null).Result. Next, the first child
                // element is used as serialized markup, so a child <X/> becomes the text "<X />".
                // Otherwise the element's text is used. When there is no Value element at all, the
                // caller's searchTerm is used instead.
                XElement value = criteria.Element("Value");
                string filterValue = string.Empty;
                if (value != null)
                {
                    if (value.Element("Getter") != null)
                        filterValue = GetterFactory.CreateGetter(value.Element("Getter")).GetValueAsync(null).Result?.ToString();
                    else if (value.Elements().Count() > 0)
                        filterValue = value.Elements().FirstOrDefault()?.ToString();
                    else
                        filterValue = value?.Value;
                }
                else
                    filterValue = searchTerm;

                // This check applies to every operator, so an empty <Value/> or an empty
                // searchTerm produces no condition at all.
                if (string.IsNullOrEmpty(filterValue))
                    return null;

                // A null or unknown fieldName throws from the dictionary indexer; the catch below
                // logs it and returns null.
                return new FieldFilterCriteria(fields[fieldName], filter, filterValue);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString(), "Something went wrong in GenerateExpression in FieldFilterBuilder", nameof(GenerateExpression));
                return null;
            }

        }
    }
}
