/*
 * Holds one page of browsing results and an optional delegate that fetches the next page. Whether
 * that delegate is present is the only thing HasMorePages looks at, so a page built without it
 * reports no more pages. ListPagedResultItem adds nothing to PagedResultItem.
 */
using Cytefen.Restful.Shenanigans.Browsing.Interfaces;
using Cytefen.Restful.Shenanigans.Browsing.Objects;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Cytefen.Restful.Shenanigans.Browsing.List.Objects
{
    /// <summary>
    /// One page of list items with the fields and views they are shown with; further pages are
    /// fetched through the stored delegate.
    /// </summary>
    public class ListPagedResult
    {
        public ListPagedResult(IReadOnlyList<ListPagedResultItem> items, IReadOnlyDictionary<string, IBrowsingField> fields, IReadOnlyList<IBrowsingView> views,
            int numberOfRequestsExecuted, Func<CancellationToken?, Task<ListPagedResult>> getNextPage = null)
        {
            Items = items;
            Fields = fields;
            Views = views;
            NumberOfRequestsExecuted = numberOfRequestsExecuted;
            // The delegate is stored as given. GetNextPageAsync invokes it on every call, so
            // calling it twice asks for the next page twice.
            GetNextPageWithCancelSupport = getNextPage;
        }

        [NotNull]
        public IReadOnlyList<ListPagedResultItem> Items { get; set; }

        [NotNull]
        public IReadOnlyDictionary<string, IBrowsingField> Fields { get; internal set; }

        [NotNull]
        public IReadOnlyList<IBrowsingView> Views { get; internal set; }

        /// <summary>
        /// The requests sent to SharePoint to fill this page.
        /// </summary>
        public int NumberOfRequestsExecuted { get; internal set; }

        [CanBeNull]
        internal Func<CancellationToken?, Task<ListPagedResult>> GetNextPageWithCancelSupport { get; set; }

        public bool HasMorePages => GetNextPageWithCancelSupport != null;

        public Task<ListPagedResult> GetNextPageAsync(CancellationToken? cancelToken = default)
        {
            // Callers should check HasMorePages first, because on the last page this throws a
            // plain Exception.
            if (GetNextPageWithCancelSupport == null) throw new Exception("No more pages");
            return GetNextPageWithCancelSupport(cancelToken);
        }
    }

    public class ListPagedResultItem : PagedResultItem
    {
    }
}
