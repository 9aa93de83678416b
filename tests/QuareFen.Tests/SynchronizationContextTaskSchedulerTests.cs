/*
 * Checks that the scheduler runs tasks through a given SynchronizationContext. It uses a context
 * that queues posted callbacks and runs them in order on one dedicated thread.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace QuareFen.Tests
{
    public class SynchronizationContextTaskSchedulerTests
    {
        /// <summary>
        /// Runs posted callbacks one at a time on a thread of its own, as a UI framework does.
        /// </summary>
        private sealed class SingleThreadContext : SynchronizationContext, IDisposable
        {
            /// <summary>
            /// GetConsumingEnumerable blocks until a callback arrives, and it ends once
            /// CompleteAdding has been called and the queue is empty.
            /// </summary>
            private readonly BlockingCollection<Action> callbacks = new BlockingCollection<Action>();

            public SingleThreadContext()
            {
                Thread = new Thread(() =>
                {
                    // Code running on this thread then sees this context as current.
                    SetSynchronizationContext(this);
                    foreach (var callback in callbacks.GetConsumingEnumerable())
                    {
                        callback();
                    }
                });
                // A background thread does not keep the process alive if the context is never
                // disposed.
                Thread.IsBackground = true;
                Thread.Start();
            }

            public Thread Thread { get; }

            /// <summary>
            /// Only Post is overridden, so this context runs posted work on its own thread.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                callbacks.Add(() => d(state));
            }

            public void Dispose()
            {
                // Ends the thread's loop after the callbacks already queued have run.
                callbacks.CompleteAdding();
            }
        }

        [Fact]
        public async Task RunsEveryTaskOnTheContextsThread()
        {
            using (var context = new SingleThreadContext())
            {
                var scheduler = new SynchronizationContextTaskScheduler(context);

                // Each of the ten tasks returns the thread it ran on, and every one must be the
                // context's thread.
                var threads = await Task.WhenAll(Enumerable.Range(0, 10).Select(_ =>
                    Task.Factory.StartNew(() => Thread.CurrentThread, CancellationToken.None, TaskCreationOptions.None, scheduler)));

                Assert.All(threads, thread => Assert.Same(context.Thread, thread));
            }
        }
    }
}
