/*
 * Adds lock-guarded enqueue and dequeue helpers to Queue<T>. Public methods check their arguments
 * with Guard, which throws on null, and then call internal NoValidation variants that do the work,
 * so internal callers that have already checked can skip the checks. Each guarded call takes the
 * lock object passed in. A queue stays consistent only if every caller uses the same lock object
 * for it.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using CommunityToolkit.Diagnostics;
using JetBrains.Annotations;

namespace Cytefen.InParallel.Queueing;

[PublicAPI]
public static class QueueExtensions
{
    [NotNull]
    [ItemNotNull]
    public static IReadOnlyList<T> DequeueAllWithLocking<T>([NotNull] this Queue<T> queue, [NotNull] object lockObject)
    {
        Guard.IsNotNull(queue);
        Guard.IsNotNull(lockObject);

        return DequeueAllWithLockingNoValidation(queue, lockObject);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [NotNull]
    [ItemNotNull]
    internal static IReadOnlyList<T> DequeueAllWithLockingNoValidation<T>([NotNull] this Queue<T> queue, [NotNull] object lockObject)
    {
        lock (lockObject)
        {
            return queue.DequeueAllNoValidation();
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    [NotNull]
    [ItemNotNull]
    internal static IReadOnlyList<T> DequeueAllNoValidation<T>([NotNull] this Queue<T> queue)
    {
        // Copies the items in dequeue order before clearing, so the result stays valid after the
        // queue is emptied; an empty queue gives an empty array.
        var items = queue.ToArray();
        queue.Clear();
        return items;
    }

    internal static T DequeueWithLockingOrDefault<T>([NotNull] this Queue<T> queue, [NotNull] ReaderWriterLockSlim readerWriterLock)
    {
        Guard.IsNotNull(queue);
        Guard.IsNotNull(readerWriterLock);

        // The write side is needed because Dequeue changes the queue, and it also holds off
        // readers on the same lock.
        readerWriterLock.EnterWriteLock();
        try
        {
            // An empty queue returns default rather than throwing, so for value types a result of
            // 0 looks the same as a dequeued 0.
            return queue.Count > 0 ? queue.Dequeue() : default!;
        }
        finally
        {
            readerWriterLock.ExitWriteLock();
        }
    }

    public static T DequeueWithLockingOrDefault<T>([NotNull] this Queue<T> queue, [NotNull] object lockObject)
    {
        Guard.IsNotNull(queue);
        Guard.IsNotNull(lockObject);

        return queue.DequeueWithLockingOrDefaultNoValidation(lockObject);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static T DequeueWithLockingOrDefaultNoValidation<T>([NotNull] this Queue<T> queue, [NotNull] object lockObject)
    {
        lock (lockObject)
        {
            return DequeueOrDefaultNoValidation(queue);
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static T DequeueOrDefaultNoValidation<T>([NotNull] this Queue<T> queue) => queue.Count > 0 ? queue.Dequeue() : default!;

    public static void EnqueueWithLocking<T>([NotNull] this Queue<T> queue, [NotNull] T item, [NotNull] object lockObject)
    {
        Guard.IsNotNull(queue);
        Guard.IsNotNull(item);
        Guard.IsNotNull(lockObject);

        queue.EnqueueWithLockingNoValidation(item, lockObject);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static void EnqueueWithLockingNoValidation<T>([NotNull] this Queue<T> queue, [NotNull] T item, [NotNull] object lockObject)
    {
        lock (lockObject)
        {
            queue.Enqueue(item);
        }
    }
}
