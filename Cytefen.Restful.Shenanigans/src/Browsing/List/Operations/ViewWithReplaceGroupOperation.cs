using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cytefen.HttpClients;
using Cytefen.Logging;
using Cytefen.Restful.Shenanigans.Information.RenderList.Objects;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Operations
{
    /// <summary>
    /// Reads a page of a list view. A grouped view would come back as group headers, so the view's
    /// GroupBy is replaced by sorting on the same fields, ahead of the view's own sort order.
    /// </summary>
    internal class ViewWithReplaceGroupOperation : BaseQueryOperation
    {
        private static readonly XName QueryName = "Query";
        private static readonly XName GroupByName = "GroupBy";
        private static readonly XName OrderByName = "OrderBy";
        private static readonly XName FieldRefName = "FieldRef";

        public ViewWithReplaceGroupOperation(CytefenHttpClientProvider clientProvider, ILogger logger, int maximumRequestAttempts = 5)
            : base(clientProvider, logger, maximumRequestAttempts)
        {
        }

        public async Task<RenderListDataResultPage> QueryItemsAsync(string listOrFolderUrl, int pageSize, Guid viewId, string freeTextFilter = null,
            CancellationToken? cancellationToken = null)
        {
            var view = await SharePointListSchema.GetViewByIdAsync(listOrFolderUrl, viewId, Logger, cancellationToken).ConfigureAwait(false);

            var parameters = new RenderListDataAsStreamParameters();
            if (!string.IsNullOrWhiteSpace(view?.ListViewXml))
            {
                var viewXml = XElement.Parse(view.ListViewXml);
                if (ReplaceGroupBy(viewXml))
                    parameters.ViewXml = viewXml;
            }

            return await QueryItemsAsync(listOrFolderUrl, pageSize, parameters, viewId, null, freeTextFilter, null, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// True when the view had a GroupBy, which is then turned into leading OrderBy fields.
        /// </summary>
        internal static bool ReplaceGroupBy(XElement viewXml)
        {
            var query = viewXml.Element(QueryName);
            var groupBy = query?.Element(GroupByName);
            if (groupBy == null) return false;

            var groupFields = groupBy.Elements(FieldRefName).ToList();
            groupBy.Remove();

            var orderBy = query.Element(OrderByName);
            if (orderBy == null)
            {
                orderBy = new XElement(OrderByName);
                query.Add(orderBy);
            }

            orderBy.AddFirst(groupFields.Select(f => new XElement(FieldRefName, f.Attributes().Where(a => a.Name == "Name" || a.Name == "Ascending"))));
            return true;
        }
    }
}
