/*
 * A FIFO queue whose enqueue, single dequeue and drain each run under one private lock object that
 * outside code cannot take.
 */
using System.Collections.Generic;
using CommunityToolkit.Diagnostics;
using JetBrains.Annotations;

namespace Cytefen.InParallel.Queueing;

public class SimpleLockingQueue<T>
{
    [NotNull]
    private readonly Queue<T> _queue = new();

    [NotNull]
    private readonly object _lockObject = new();

    public T DequeueOrDefault()
    {
        lock (_lockObject)
        {
            // An empty queue yields default instead of throwing.
            return _queue.Count > 0 ? _queue.Dequeue() : default!;
        }
    }

    internal void Enqueue([NotNull] T item)
    {
        Guard.IsNotNull(item);
        lock (_lockObject)
        {
            _queue.Enqueue(item);
        }
    }

    [NotNull]
    [ItemNotNull]
    internal IReadOnlyList<T> DequeueAll()
    {
        lock (_lockObject)
        {
            var result = _queue.ToArray();
            _queue.Clear();
            return result;
        }
    }
}
