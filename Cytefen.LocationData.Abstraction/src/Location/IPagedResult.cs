using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cytefen.LocationData.Abstraction.Location
{
    /// <summary>
    /// A further page is loaded through GetNextPage; NextPageToken holds the paging state as a
    /// string.
    /// </summary>
    public interface IPagedResult
    {
        /// <summary>
        /// Items of current page
        /// </summary>
        IReadOnlyList<IHandlerItem> Items { get; }

        /// <summary>
        /// Function to get next page
        /// </summary>
        Func<Task<IPagedResult>> GetNextPage { get; }

        /// <summary>
        /// Paging information for the next page
        /// </summary>
        string NextPageToken { get; }
    }
}
