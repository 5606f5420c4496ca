/*
 * Wraps a search value into one criterion that tests the title field with the Contains operator,
 * passing the value on unchanged, null or empty included.
 */
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.SharePoint.Schema.Web.Fields;

namespace Cytefen.LocationData.SharePoint.Query.DeafultFilters
{
    internal class TitleContainsFilter
    {
        public static BaseFilterCriteria Create(string filterValue) => new FieldFilterCriteria(new TitleField(), FilterOperator.Contains, filterValue);
    }
}
