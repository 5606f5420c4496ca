using System.Xml.Linq;
using Cytefen.LocationData.Query;
using Cytefen.LocationData.SharePoint.Query.Builders.CamlBuilder;

namespace Cytefen.LocationData.SharePoint.List.Query
{
    internal static class QueryExpressionExtensions
    {
        /// <summary>
        /// The paged CAML view of the query, as RenderListDataAsStream takes it.
        /// </summary>
        public static XElement CreatePagedQueryExpression(this LocationDataQuery query)
            => CamlQueryBuilder.CreatePagedQueryExpression(query);
    }
}
