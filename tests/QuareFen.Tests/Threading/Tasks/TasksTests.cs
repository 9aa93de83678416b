/*
 * Checks three task helpers. An operation that cancels its predecessor on restart, a task that
 * follows a cancellation token until disposed, and an executor that reports progress in steps
 * while a task runs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Threading.Tasks;
using Xunit;

namespace QuareFen.Tests.Threading.Tasks
{
    public class CancelAndRestartOperationTests
    {
        [Fact]
        public void BeginOperationCancelsThePreviousOne()
        {
            var operation = new CancelAndRestartOperation();

            // Starting a second operation cancels the first operation's token.
            var first = operation.BeginOperation();
            var second = operation.BeginOperation();

            Assert.True(first.IsCancellationRequested);
            Assert.False(second.IsCancellationRequested);
            Assert.True(operation.Processing);

            // Ending the stale first operation leaves Processing true, and only ending the latest
            // one clears it.
            operation.EndOperation(first);
            Assert.True(operation.Processing);

            operation.EndOperation(second);
            Assert.False(operation.Processing);
        }
    }

    public class CancellationTokenTaskSourceTests
    {
        [Fact]
        public async Task TaskIsCancelledWithTheToken()
        {
            using (var cts = new CancellationTokenSource())
            using (var source = new CancellationTokenTaskSource(cts.Token))
            {
                Assert.False(source.Task.IsCompleted);

                cts.Cancel();

                await Assert.ThrowsAsync<TaskCanceledException>(() => source.Task);
            }
        }

        [Fact]
        public void TaskOfAnAlreadyCancelledTokenIsCancelledAtOnce()
        {
            // A token that is already cancelled gives a task that is cancelled as soon as the
            // source is built.
            using (var source = new CancellationTokenTaskSource(new CancellationToken(true)))
            {
                Assert.True(source.Task.IsCanceled);
            }
        }

        [Fact]
        public void DisposeStopsTheTaskFollowingTheToken()
        {
            using (var cts = new CancellationTokenSource())
            {
                var source = new CancellationTokenTaskSource(cts.Token);
                // After Dispose, cancelling no longer completes the task, so Dispose must detach
                // from the token.
                source.Dispose();

                cts.Cancel();

                Assert.False(source.Task.IsCompleted);
            }
        }
    }

    public class TaskWithProgressExecutorTests
    {
        /// <summary>
        /// Records reports on the reporting thread, unlike Progress&lt;T&gt;, which posts them.
        /// </summary>
        private sealed class Recorder : IProgress<float>
        {
            /// <summary>
            /// Reports may arrive from another thread, so Values also serves as the lock.
            /// </summary>
            public readonly List<float> Values = new List<float>();
            /// <summary>
            /// Called inside the lock with the new count, so a test can act on a given report.
            /// </summary>
            public Action<int> Reported = count => { };

            public void Report(float value)
            {
                lock (Values)
                {
                    Values.Add(value);
                    Reported(Values.Count);
                }
            }
        }

        [Fact]
        public async Task ReportsEachStepWhileTheTaskRunsThenTheEnd()
        {
            // SetResult runs inside Report while the lock is held. RunContinuationsAsynchronously
            // keeps awaiting code from running inline on that thread under the lock.
            var work = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
            var progress = new Recorder();
            progress.Reported = count =>
            {
                if (count == 5)
                {
                    work.SetResult(42);
                }
            };

            // Reports go from 0 to 1 every 50 ms. The fifth report, 0.8, completes the work, and
            // then the end value 1 is reported.
            var result = await TaskWithProgressExecutor.ExecuteTaskWithResultWithIncrementalProgressReporting(
                work.Task, progress, 0f, 1f, TimeSpan.FromMilliseconds(50));

            Assert.Equal(42, result);
            // The tolerance absorbs float rounding, since sums of 0.2 are not exact.
            Assert.Equal(new[] { 0f, 0.2f, 0.4f, 0.6f, 0.8f, 1f }, progress.Values, (a, b) => Math.Abs(a - b) < 1e-5);
        }

        [Fact]
        public async Task AFaultedTaskThrowsBeforeTheEndIsReported()
        {
            var progress = new Recorder();

            // The task has already faulted, so only the start value 0.5 is reported and the
            // exception is thrown before the end value 1.
            await Assert.ThrowsAsync<InvalidOperationException>(() => TaskWithProgressExecutor.ExecuteTaskWithIncrementalProgressReporting(
                Task.FromException(new InvalidOperationException()), progress, 0.5f, 1f, TimeSpan.FromSeconds(1)));

            Assert.Equal(new[] { 0.5f }, progress.Values);
        }
    }
}
