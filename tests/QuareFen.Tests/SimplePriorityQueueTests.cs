/*
 * Checks the priority queue's ordering, its removal rules, its rejection of null, and that its
 * thread-safe mode loses no items when three threads change it at once.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace QuareFen.Tests
{
    public class SimplePriorityQueueTests
    {
        public enum Priority
        {
            Low,
            Normal,
            High
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DequeuesHighestPriorityFirstAndFifoWithinOne(bool threadSafe)
        {
            var queue = new SimplePriorityQueue<string, Priority>(threadSafe);
            queue.Add("low", Priority.Low);
            queue.Add("normal1", Priority.Normal);
            queue.Add("high", Priority.High);
            queue.Add("normal2", Priority.Normal);
            // InsertFirst puts normal0 ahead of the Normal items already queued but still behind
            // the High item.
            queue.InsertFirst("normal0", Priority.Normal);

            Assert.Equal(5, queue.Count);
            Assert.Equal(new[] { "high", "normal0", "normal1", "normal2", "low" }, queue.ToArray());
            Assert.Equal(queue.ToArray(), queue.ToList());
            // The sixth Dequeue finds the queue empty and returns null instead of throwing.
            Assert.Equal(new[] { "high", "normal0", "normal1", "normal2", "low", null },
                Enumerable.Range(0, 6).Select(_ => queue.Dequeue()));
        }

        [Fact]
        public void RemoveAndClearQueueTouchOnlyTheirPriority()
        {
            var queue = new SimplePriorityQueue<string, Priority>(false);
            queue.Add("a", Priority.Low);
            queue.Add("b", Priority.Low);
            // The same value sits under two priorities, so Remove and ClearQueue must touch only
            // the priority they are given.
            queue.Add("a", Priority.High);

            Assert.True(queue.Remove("a", Priority.Low));
            Assert.False(queue.Remove("c", Priority.Low));
            queue.ClearQueue(Priority.High);

            Assert.Equal(new[] { "b" }, queue.ToArray());
        }

        [Fact]
        public void RejectsNullItems()
        {
            var queue = new SimplePriorityQueue<string, Priority>(false);

            Assert.Throws<ArgumentNullException>(() => queue.Add(null, Priority.Low));
            Assert.Throws<ArgumentNullException>(() => queue.InsertFirst(null, Priority.Low));
            Assert.Equal(0, queue.Count);
        }

        [Fact]
        public async Task ThreadSafeQueueKeepsEveryItemUnderConcurrentChanges()
        {
            // The large counts make interleaved changes likely. The expected end count is adds +
            // inserts = 202000.
            const int adds = 200000, inserts = 2000, removes = 2000;

            for (int round = 0; round < 3; round++)
            {
                var queue = new SimplePriorityQueue<object, Priority>(true);
                // The barrier holds all three workers until each has started, so their loops
                // overlap.
                using (var start = new Barrier(3))
                {
                    Task Run(Action work)
                    {
                        // LongRunning gives each worker its own thread, so the barrier does not
                        // wait on the thread pool to grow to three free threads.
                        return Task.Factory.StartNew(() =>
                        {
                            start.SignalAndWait();
                            work();
                        }, TaskCreationOptions.LongRunning);
                    }

                    await Task.WhenAll(
                        Run(() =>
                        {
                            for (int i = 0; i < adds; i++)
                            {
                                queue.Add(i, Priority.Low);
                            }
                        }),
                        Run(() =>
                        {
                            for (int i = 0; i < inserts; i++)
                            {
                                queue.InsertFirst(i, Priority.Low);
                            }
                        }),
                        Run(() =>
                        {
                            // Each item is a new object, so Remove can only match the one just
                            // added, and this worker leaves the count unchanged.
                            for (int i = 0; i < removes; i++)
                            {
                                var item = new object();
                                queue.Add(item, Priority.Low);
                                Assert.True(queue.Remove(item, Priority.Low));
                            }
                        }));
                }

                // If a lock were lost, a concurrent add or remove could be dropped and the count
                // would differ. The three rounds repeat that check.
                Assert.Equal(adds + inserts, queue.Count);
            }
        }
    }
}
