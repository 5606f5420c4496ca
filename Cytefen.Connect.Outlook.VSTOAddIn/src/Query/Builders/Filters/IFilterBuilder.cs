/*
 * Declares the contract for turning an XML criteria element, a string-keyed field schema and a
 * search term into a BaseFilterCriteria expression.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query.Criteria;

namespace Cytefen.Connect.Outlook.VSTOAddIn.Query.Builders.Filters;

internal interface IFilterBuilder
{
    BaseFilterCriteria GenerateExpression(
        XElement criteria,
        IReadOnlyDictionary<string, IField> fields,
        string searchTerm);
}
