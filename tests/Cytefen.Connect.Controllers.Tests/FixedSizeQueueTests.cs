/*
 * Checks that FixedSizeQueue drops its oldest items once its capacity is passed. With capacity 2,
 * enqueuing 1, 2 and 3 leaves 2 and 3, which dequeue in that order, and a third TryDequeue returns
 * false.
 */
using Cytefen.Connect.Controllers.UtilityFunctions;
using Xunit;

namespace Cytefen.Connect.Controllers.Tests
{
    public class FixedSizeQueueTests
    {
        [Fact]
        public void KeepsOnlyTheNewestItems()
        {
            var queue = new FixedSizeQueue<int>(2);
            queue.Enqueue(1);
            queue.Enqueue(2);
            queue.Enqueue(3);

            Assert.True(queue.TryDequeue(out var first));
            Assert.True(queue.TryDequeue(out var second));
            Assert.False(queue.TryDequeue(out _));
            Assert.Equal((2, 3), (first, second));
        }
    }
}
