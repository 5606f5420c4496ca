using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytefen.LocationData.Abstraction.Location;
using JetBrains.Annotations;

namespace Cytefen.LocationData.Abstraction.Search
{
    /// <summary>
    /// Represents 1 page of search results from an <see cref="Cytefen.LocationData.Abstraction.HandlerFunctions.IQueryPaged"/>
    /// </summary>
    public interface IPagedSearchResult
    {
        /// <summary>
        /// Items in current page
        /// </summary>
        IReadOnlyList<ISearchItem> Items { get; }

        /// <summary>
        /// Refiners foudn in result
        /// </summary>
        IReadOnlyList<IRefinerEntry> Refiners { get; }

        /// <summary>
        /// Function to get next page
        /// </summary>
        Func<Task<IPagedSearchResult>> GetNextPage { get; }

        /// <summary>
        /// Number of hits of the whole search, over all pages.
        /// </summary>
        int TotalAmount { get; }
    }
}
