/*
 * Supplies the default filter for webs, a single criterion requiring the web template field to be
 * not equal to "APP".
 */
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.SharePoint.Schema.Web.Fields;

namespace Cytefen.LocationData.SharePoint.Query.DeafultFilters
{
    internal class DefaultWebFilter
    {
        public static BaseFilterCriteria Create()
            => new FieldFilterCriteria(new WebTemplateField(), FilterOperator.IsNotEqual, "APP");
    }
}
