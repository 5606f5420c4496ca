using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Cytefen.Restful.Shenanigans.Browsing.Web.Operations;

/// <summary> Results of query </summary>
public class EntityResultPage<T>
{
    /// <summary> items of page</summary>
    public IReadOnlyList<T> Items { get; internal set; } = new List<T>();

    /// <summary>
    /// Stays null on the last page; HasMorePages and GetNextPageAsync both depend on that.
    /// </summary>
    internal Func<CancellationToken?, Task<EntityResultPage<T>>> GetNextPageWithCancelSupport { get; set; }

    /// <summary> wheter or not there is another page </summary>
    public bool HasMorePages => GetNextPageWithCancelSupport != null;

    /// <summary> retrieve next page</summary>
    public Task<EntityResultPage<T>> GetNextPageAsync(CancellationToken? cancelToken = null)
    {
        if (GetNextPageWithCancelSupport == null)
        {
            // Check HasMorePages first; calling this on the last page always throws.
            throw new Exception("No more pages");
        }

        return GetNextPageWithCancelSupport(cancelToken);
    }
}
