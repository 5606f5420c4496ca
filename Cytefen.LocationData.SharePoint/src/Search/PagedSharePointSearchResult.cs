/*
 * Holds one page of search results: items, refiner entries, the total hit count and a delegate
 * that fetches the following page; only this assembly sets them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Search;

namespace Cytefen.LocationData.SharePoint.Search
{
    public class PagedSharePointSearchResult : IPagedSearchResult
    {
        public IReadOnlyList<ISearchItem> Items { get; internal set; }
        public IReadOnlyList<IRefinerEntry> Refiners { get; internal set; }
        public Func<Task<IPagedSearchResult>> GetNextPage { get; internal set; }
        public int TotalAmount { get; internal set; }
    }
}
