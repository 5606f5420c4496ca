/*
 * Supplies the default criterion for list queries: it keeps only lists whose Hidden field equals
 * false.
 */
using Cytefen.Restful.Shenanigans.Browsing.Query.Criteria;
using Cytefen.Restful.Shenanigans.Browsing.Query.Operators;

namespace Cytefen.Restful.Shenanigans.Browsing.Web.Query.Builders.RestBuilder
{
    internal class DefaultListFilter
    {
        public static BaseFilterCriteria Create()
        {
            return new FieldFilterCriteria("Hidden", FilterOperator.Equals, false);
        }
    }
}
