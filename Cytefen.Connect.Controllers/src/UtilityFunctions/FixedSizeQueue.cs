/*
 * A bounded queue that drops its oldest items once it holds more than the given size; for example,
 * with size 3 a fourth Enqueue leaves the last three.
 */
using System.Collections.Concurrent;

namespace Cytefen.Connect.Controllers.UtilityFunctions
{
    /// <summary>
    /// Simple thread-safe fixed-size queue.
    /// Once the capacity is reached the next <code>Enqueue</code> will remove the oldest item.
    /// </summary>
    public class FixedSizeQueue<T>
    {
        readonly int _size;
        readonly ConcurrentQueue<T> _innerQueue = new ConcurrentQueue<T>();
        readonly object _lockObject = new object();

        public FixedSizeQueue(int size)
        {
            if (size <= 0)
            {
                throw new System.ArgumentOutOfRangeException(nameof(size), size, "size must a positive integer");
            }
            _size = size;
        }

        public void Enqueue(T item)
        {
            // The item is added outside the lock and trimming happens inside it, so Count can
            // briefly exceed the size. TryDequeue takes no lock at all.
            _innerQueue.Enqueue(item);

            lock(_lockObject)
            {
                while (_innerQueue.Count > _size && _innerQueue.TryDequeue(out _)) { }
            }
        }

        public bool TryDequeue(out T item)
        {
            return _innerQueue.TryDequeue(out item);
        }

        public void Clear()
        {
            lock(_lockObject)
            {
                while (_innerQueue.Count > 0 && _innerQueue.TryDequeue(out _)) { }
            }
        }
    }
}
