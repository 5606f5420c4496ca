/*
 * Holds the OData query-option keys and the descending sort keyword that RestQueryBuilder uses to
 * assemble query strings.
 */
namespace Cytefen.Restful.Shenanigans.Browsing.Web.Query.Builders.RestBuilder
{
    public static class RestNames
    {
        // https://services.odata.org/V4/OData/OData.svc/
        public static string Filter = "$filter";
        public static string OrderBy = "$orderby";
        public static string Select = "$select";
        public static string Expand = "$expand";
        public static string Desc = "desc";
    }
}
