/*
 * Holds at most one pending item, and each new Enqueue replaces whatever was waiting. An item may
 * carry a CancellationTokenSource, which is cancelled when the item is replaced or cleared, while
 * TryDequeue takes the item without cancelling it. The swap happens under the lock, but Cancel is
 * called after leaving it, so callbacks registered on the token run without the lock held.
 */
using System.Threading;
using CommunityToolkit.Diagnostics;
using JetBrains.Annotations;

namespace Cytefen.InParallel.Queueing;

[PublicAPI]
internal class SingleItemQueue<T>
{
    [NotNull]
    private readonly object _theLock = new();
    private QueueItem<T>? _nextItem;

    public bool IsEmpty => _nextItem == null;

    public void Clear()
    {
        CancellationTokenSource? cts;

        lock (_theLock)
        {
            cts = _nextItem?.CancellationTokenSource;
            _nextItem = null;
        }

        cts?.Cancel();
    }

    public void Enqueue(T item) => Enqueue(item, null);

    public void Enqueue([NotNull] T item, CancellationTokenSource? cancellationTokenSource)
    {
        Guard.IsNotNull(item);

        CancellationTokenSource? oldCts;
        lock (_theLock)
        {
            oldCts = _nextItem?.CancellationTokenSource;
            _nextItem = new QueueItem<T>(item, cancellationTokenSource);
        }

        oldCts?.Cancel();
    }

    public bool TryDequeue(out T? result)
    {
        lock (_theLock)
        {
            if (_nextItem == null)
            {
                result = default;
                return false;
            }
            // Taking the item empties the slot, so a later Enqueue or Clear no longer cancels its
            // token source.
            result = _nextItem.Item;
            _nextItem = null;
            return true;
        }
    }

    [Pure]
    public bool TryPeek(out T? result)
    {
        lock (_theLock)
        {
            if (_nextItem == null)
            {
                result = default;
                return false;
            }
            // Unlike TryDequeue, this leaves the slot filled.
            result = _nextItem.Item;
            return true;
        }
    }

    private class QueueItem<T1>
    {
        public QueueItem([NotNull] T1 item, CancellationTokenSource? cancellationTokenSource)
        {
            Guard.IsNotNull(item);
            Item = item;
            CancellationTokenSource = cancellationTokenSource;
        }

        [NotNull]
        public T1? Item { get; }

        public CancellationTokenSource? CancellationTokenSource { get; }
    }
}
