/*
 * Supplies the default criterion for web queries: it keeps only webs whose WebTemplate field is
 * not "APP".
 */
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;

namespace Cytefen.Restful.Shenanigans.Browsing.Web.Query.Builders.RestBuilder
{
    internal class DefaultWebFilter
    {
        public static BaseFilterCriteria Create()
        {
            return new FieldFilterCriteria("WebTemplate", FilterOperator.NotEquals, "APP");
        }
    }
}
