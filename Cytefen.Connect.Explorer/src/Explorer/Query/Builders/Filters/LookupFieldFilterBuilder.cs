/*
 * Produces the lookup-field form of a leaf filter and returns it as a LookupFieldFilterCriteria.
 * The operator element layout, value resolution and null-on-failure behaviour are the same as in
 * FieldFilterBuilder. The name read from Field/@Name must be a key in fields. Any exception,
 * including an unknown operator or field, is logged and turns the leaf into null, so an enclosing
 * And/Or node keeps only its other operand.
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
    class LookupFieldFilterBuilder : IFilterBuilder
    {
        // ILogger implementtion
        private static readonly ILogger Logger = SerilogLogger.CreateLogger<LookupFieldFilterBuilder>();
        /// <summary>
        /// Accepts the same ten operator names as for plain fields. The element name is compared as
        /// a whole XName string, so an element in an XML namespace turns into {namespace}Name and
        /// matches none of these keys.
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

                // GetValueAsync(null).Result blocks the calling thread until the getter finishes.
                // A child element is taken as its markup text, not its inner content. Plain text
                // is used as it stands, and the search term is used only when Value is absent.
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

                // An empty string from any source drops the condition, including a getter whose
                // result is null.
                if (string.IsNullOrEmpty(filterValue))
                    return null;

                // The field must exist in fields; a missing key is caught and logged like any
                // other error.
                return new LookupFieldFilterCriteria(fields[fieldName], filter, filterValue);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString(), "Something went wrong in GenerateExpression in FieldFilterBuilder", nameof(GenerateExpression));
                return null;
            }

        }
    }
}
