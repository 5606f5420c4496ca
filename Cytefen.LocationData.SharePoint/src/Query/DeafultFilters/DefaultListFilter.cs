/*
 * Builds the default filter for lists: a list qualifies only when its hidden flag equals false and
 * its base template equals one of the numbers in a fixed table. The template tests are joined with
 * Or, and that group is joined with the hidden check by And.
 */
using System.Linq;
using Cytefen.LocationData.Abstraction.Schema.Information;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.Query.Criteria;
using Cytefen.LocationData.SharePoint.Schema.Web.Fields;
using CombineOperator = Cytefen.LocationData.Query.CombineOperator;

namespace Cytefen.LocationData.SharePoint.Query.DeafultFilters
{
    internal class DefaultListFilter
    {
        /// <summary>
        /// Each number here becomes one more Or branch in the template filter, so an empty table
        /// would leave an Or group with no branches.
        /// </summary>
        private static readonly int[] ValidListBaseTemplate = {
            101,
            109
        };

        public static BaseFilterCriteria Create()
        {
            var hiddenFieldRef = new FieldFilterCriteria(new HiddenField(), FilterOperator.IsEqual, false);
            
            BaseFilterCriteria[] baseTemplateIdRef =
                ValidListBaseTemplate
                    .Select(templateNo => new FieldFilterCriteria(new BaseTemplateField(), FilterOperator.IsEqual, templateNo))
                    .ToArray();

            var baseTemplateIdFilter = new CombineFilterCriteria(CombineOperator.Or, baseTemplateIdRef);
            
            var result = new CombineFilterCriteria(CombineOperator.And, hiddenFieldRef, baseTemplateIdFilter);
            return result;
        }
    }
}
