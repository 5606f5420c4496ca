/*
 * Contract for turning an XML criteria element, a map of fields keyed by string and a search term
 * into filter criteria.
 */
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query.Criteria;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Cytefen.Connect.Explorer.Query.Builders.Filters
{
    internal interface IFilterBuilder
    {
        BaseFilterCriteria GenerateExpression(XElement criteria, IReadOnlyDictionary<string, IField> fields, string searchTerm);
    }
}
