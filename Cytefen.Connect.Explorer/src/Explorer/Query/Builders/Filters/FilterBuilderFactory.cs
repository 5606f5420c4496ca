using System;
using System.Xml.Linq;
using Cytefen.Connect.Explorer.Modal;
using Cytefen.Connect.Outlook.VSTOAddIn.Query.Builders.Filters;

namespace Cytefen.Connect.Explorer.Query.Builders.Filters
{
    /// <summary>
    /// Picks the builder for one element of a favourite's query filter by the element's name.
    /// </summary>
    internal static class FilterBuilderFactory
    {
        public static IFilterBuilder GetBuilder(XElement criteria)
        {
            switch (criteria.Name.ToString())
            {
                case nameof(FilterCriteriaModal.And):
                case nameof(FilterCriteriaModal.Or):
                    return new CombineFilterBuilder();
            }

            // A Field marked LookupId="TRUE" (as in CAML) compares the lookup item id; any other
            // field compares its value.
            return string.Equals(criteria.Element("Field")?.Attribute("LookupId")?.Value, "TRUE", StringComparison.OrdinalIgnoreCase)
                ? new LookupFieldFilterBuilder()
                : new FieldFilterBuilder();
        }
    }
}
