/*
 * Holds one parsed search page and its continuation. The constructor stores the cancellable
 * delegate and, when one is given, wraps it as GetNextPage with a null token, so both delegates
 * are null together and HasMorePages follows from them.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Cytefen.Restful.Shenanigans.Information.Search.Result;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.Information.Search.SearchResult;

/// <summary>
/// One page of a search; <see cref="GetNextPage"/> is set while rows remain.
/// </summary>
[PublicAPI]
public class PostQueryResultPage
{
    public PostQueryResultPage([NotNull] PostQueryResult queryResult,
        [CanBeNull] Func<CancellationToken?, Task<PostQueryResultPage>>? getNextPage)
    {
        // A null result is rejected, and a null delegate marks the last page.
        QueryResult = queryResult ?? throw new ArgumentNullException(nameof(queryResult));
        GetNextPageWithCancelSupport = getNextPage;
        if (getNextPage != null)
        {
            GetNextPage = () => getNextPage(null);
        }
    }

    [NotNull]
    public PostQueryResult QueryResult { get; }

    public bool HasMorePages => GetNextPage != null;

    [CanBeNull]
    public Func<Task<PostQueryResultPage>>? GetNextPage { get; }

    [CanBeNull]
    public Func<CancellationToken?, Task<PostQueryResultPage>>? GetNextPageWithCancelSupport { get; }
}
