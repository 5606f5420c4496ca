/*
 * Holds one page of search results together with the browsing fields that describe them. The next
 * page is fetched through a delegate supplied at construction, and the presence of that delegate
 * alone signals that more pages exist.
 */
using Cytefen.Restful.Shenanigans.Browsing.Interfaces;
using Cytefen.Restful.Shenanigans.Browsing.Objects;
using Cytefen.Restful.Shenanigans.Information.Search;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Cytefen.Restful.Shenanigans.Browsing.Search.Objects
{
    public class SearchPagedResult
    {
        /// <summary>
        /// Leaving out getNextPage marks this page as the last one.
        /// </summary>
        public SearchPagedResult(IReadOnlyList<SearchPagedResultItem> items, IReadOnlyDictionary<string, IBrowsingField> fields, Func<CancellationToken?, Task<SearchPagedResult>> getNextPage = null)
        {
            Items = items;
            Fields = fields;
            GetNextPageWithCancelSupport = getNextPage;
        }

        [NotNull]
        public IReadOnlyList<SearchPagedResultItem> Items { get; set; }

        [CanBeNull]
        internal Func<CancellationToken?, Task<SearchPagedResult>> GetNextPageWithCancelSupport { get; set; }

        public bool HasMorePages
        {
            get { return this.GetNextPageWithCancelSupport != null; }
        }

        [NotNull]
        public IReadOnlyDictionary<string, IBrowsingField> Fields { get; internal set; }

        /// <summary>
        /// Throws when no delegate is set, so check HasMorePages first. A default (null) token is
        /// passed to the delegate unchanged.
        /// </summary>
        public Task<SearchPagedResult> GetNextPageAsync(System.Nullable<CancellationToken> cancelToken = default)
        {
            if (this.GetNextPageWithCancelSupport == null) throw new Exception("No more pages");
            return this.GetNextPageWithCancelSupport(cancelToken);
        }
    }

    /// <summary>
    /// Adds nothing to PagedResultItem and serves as the concrete item type for search results.
    /// </summary>
    public class SearchPagedResultItem : PagedResultItem
    {
    }
}
