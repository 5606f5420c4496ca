/*
 * Checks three thread-safe helpers. One is a lock-protected collection that drops null seeds and
 * rejects a null add. Another is a lock-protected dictionary whose lookup of a missing key returns
 * the default instead of throwing. The last is a set of Queue extensions that enqueue and dequeue
 * under a caller-supplied lock object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cytefen.InParallel.Collections;
using Cytefen.InParallel.Queueing;
using Xunit;

namespace Cytefen.InParallel.Tests
{
    public class CollectionsAndQueuesTests
    {
        [Fact]
        public void CollectionKeepsEveryConcurrentAddAndDropsNullSeeds()
        {
            // The null seed is dropped, so one seed plus 200 adds gives 201 items.
            var collection = new ReadWriteLockingCollection<string>(new[] { "seed", null });

            Parallel.For(0, 200, i => collection.Add(i.ToString()));

            var items = collection.GetItems();
            Assert.Equal(201, items.Count);
            Assert.DoesNotContain(null, items);
            Assert.Throws<ArgumentNullException>(() => collection.Add(null));
        }

        [Fact]
        public void DictionaryOverwritesAndGivesDefaultForMissingKey()
        {
            var dictionary = new ReadWriteLockingDictionary<string, int>(new Dictionary<string, int> { ["a"] = 1 });

            dictionary.SetValue("a", 2);

            Assert.Equal(2, dictionary.GetValue("a"));
            // A missing key gives default(int), which is 0, and does not throw.
            Assert.Equal(0, dictionary.GetValue("missing"));
            Assert.Throws<ArgumentNullException>(() => dictionary.GetValue(null));
        }

        [Fact]
        public void QueueExtensionsDequeueInOrderAndDrainAll()
        {
            var queue = new Queue<string>();
            var gate = new object();
            foreach (var item in new[] { "a", "b", "c" })
                queue.EnqueueWithLocking(item, gate);

            Assert.Equal("a", queue.DequeueWithLockingOrDefault(gate));
            // DequeueAll returns what is left in FIFO order and empties the queue.
            Assert.Equal(new[] { "b", "c" }, queue.DequeueAllWithLocking(gate).ToArray());
            // Dequeuing from an empty queue gives default (null) and does not throw.
            Assert.Null(queue.DequeueWithLockingOrDefault(gate));
        }
    }
}
