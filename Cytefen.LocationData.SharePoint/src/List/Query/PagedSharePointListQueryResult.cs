using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;

namespace Cytefen.LocationData.SharePoint.List.Query
{
    /// <summary>
    /// One page of list items (or site users). GetNextPage is null on the last page; NextPageToken
    /// can be put into a new query's PageToken to continue from this page.
    /// </summary>
    public class PagedSharePointListQueryResult : IPagedResult
    {
        public IReadOnlyList<IHandlerItem> Items { get; internal set; }

        public Func<Task<IPagedResult>> GetNextPage { get; internal set; }

        public string NextPageToken { get; internal set; }
    }
}
