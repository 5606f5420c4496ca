/*
 * Holds one page of combined list and web query results, with separate continuation delegates for
 * lists and for webs, a list of held items and the public GetNextPage delegate; only this assembly
 * sets them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;

namespace Cytefen.LocationData.SharePoint.Site.Query
{
    /// <summary>
    /// This class is used to store the results of running multiple queries. 
    /// </summary>
    public class PagedListAndWebSharePointQueryResult : IPagedResult
    {
        internal List<IHandlerItem> NextPageItems { get; set; }

        internal Func<Task<IPagedResult>> GetNextListPage { get; set; }
        internal Func<Task<IPagedResult>> GetNextWebPage { get; set; }
        
        public IReadOnlyList<IHandlerItem> Items { get; internal set; }

        public Func<Task<IPagedResult>> GetNextPage { get; internal set; }

        public string NextPageToken { get; }
    }
}
