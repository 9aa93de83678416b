/*
 * Checks the task extensions. Forget must hand a fault to an error handler or a logger.
 * DoNotWaitIfCancelled and WithCancellation must either pass the result through or end as
 * cancelled, and DoNotWaitIfCancelled must drop its token callback once the work finishes.
 * IgnoreCancel must swallow only cancellation, and IgnoreException must swallow every failure.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using Xunit;

namespace QuareFen.Tests
{
    public class TaskExtensionsTests
    {
        private sealed class Recorder : IErrorHandler, ILogger
        {
            /// <summary>
            /// SetResult throws if it is called twice, so each Recorder expects exactly one error.
            /// </summary>
            public readonly TaskCompletionSource<Exception> Seen = new TaskCompletionSource<Exception>();

            public void HandleError(Exception ex)
            {
                Seen.SetResult(ex);
            }

            public void LogError(Exception ex)
            {
                Seen.SetResult(ex);
            }
        }

        [Fact]
        public async Task ForgetHandsTheFaultOn()
        {
            var error = new InvalidOperationException();
            var handler = new Recorder();
            var logger = new Recorder();

            // Recorder implements both interfaces, so the casts pick which Forget overload runs.
            Task.FromException(error).Forget((IErrorHandler)handler);
            Task.FromException(error).Forget((ILogger)logger);
            // The overload with no handler is only checked for not throwing at the call.
            Task.FromException(error).Forget();

            // Awaited because the fault may be reported after Forget has returned.
            Assert.Same(error, await handler.Seen.Task);
            Assert.Same(error, await logger.Seen.Task);
        }

        [Fact]
        public async Task DoNotWaitIfCancelledReturnsWhicheverFinishesFirst()
        {
            var never = new TaskCompletionSource<int>();
            using (var cts = new CancellationTokenSource())
            {
                // Already-completed tasks pass their result through.
                Assert.Equal(7, await Task.FromResult(7).DoNotWaitIfCancelled(cts.Token));
                await Task.CompletedTask.DoNotWaitIfCancelled(cts.Token);

                // never.Task does not complete, so after Cancel each wrapper must end cancelled
                // rather than wait.
                var waiting = never.Task.DoNotWaitIfCancelled(cts.Token);
                var waitingPlain = ((Task)never.Task).DoNotWaitIfCancelled(cts.Token);
                cts.Cancel();

                await Assert.ThrowsAsync<TaskCanceledException>(() => waiting);
                await Assert.ThrowsAsync<TaskCanceledException>(() => waitingPlain);
            }
        }

        [Fact]
        public async Task DoNotWaitIfCancelledDropsItsCallbackWhenTheWorkFinishesFirst()
        {
            // A callback still registered on the token runs in the context it was registered
            // from, so cancelling later switches this value and counts the switch.
            int switches = 0;
            // The handler counts only the changes caused by switching execution context, not
            // direct sets.
            var registeredHere = new AsyncLocal<bool>(change => switches += change.ThreadContextChanged ? 1 : 0);
            using (var cts = new CancellationTokenSource())
            {
                async Task FinishBeforeCancel()
                {
                    registeredHere.Value = true;
                    await Task.FromResult(7).DoNotWaitIfCancelled(cts.Token);
                    await Task.CompletedTask.DoNotWaitIfCancelled(cts.Token);
                }

                // Both calls finish before the token is cancelled, so a callback left registered
                // would run later in this method's captured context and raise switches.
                await FinishBeforeCancel();
                int before = switches;
                cts.Cancel();

                Assert.Equal(before, switches);
            }
        }

        [Fact]
        public async Task WithCancellationRunsTheActionAndReportsALaterFaultAsCancellation()
        {
            var work = new TaskCompletionSource<int>();
            var error = new InvalidOperationException("stopped");
            using (var cts = new CancellationTokenSource())
            {
                // The action runs on cancellation and faults the work with error.
                var waiting = work.Task.WithCancellation(cts.Token, () => work.TrySetException(error), false);
                cts.Cancel();

                // The test expects the fault that follows cancellation to surface as cancellation,
                // with that fault as InnerException and the token that was cancelled.
                var thrown = await Assert.ThrowsAsync<OperationCanceledException>(() => waiting);
                Assert.Same(error, thrown.InnerException);
                Assert.Equal(cts.Token, thrown.CancellationToken);
            }
        }

        [Fact]
        public async Task WithCancellationPassesResultsAndFaultsThroughWithoutCancellation()
        {
            var actions = new List<string>();

            // CancellationToken.None never fires, so the action must not run in either call.
            Assert.Equal(3, await Task.FromResult(3).WithCancellation(CancellationToken.None, () => actions.Add("cancelled")));
            await Assert.ThrowsAsync<InvalidOperationException>(
                () => Task.FromException<int>(new InvalidOperationException()).WithCancellation(CancellationToken.None, () => actions.Add("cancelled")));
            Assert.Empty(actions);
        }

        [Fact]
        public async Task IgnoreCancelSwallowsOnlyCancellation()
        {
            // The cancelled task completes quietly, while the faulted task's exception still
            // propagates.
            await Task.FromCanceled(new CancellationToken(true)).IgnoreCancel();
            await Assert.ThrowsAsync<InvalidOperationException>(() => Task.FromException(new InvalidOperationException()).IgnoreCancel());
        }

        [Fact]
        public async Task IgnoreExceptionSwallowsEveryException()
        {
            // Both a fault and a cancellation complete quietly.
            await Task.FromException(new InvalidOperationException()).IgnoreException();
            await Task.FromCanceled(new CancellationToken(true)).IgnoreException();
        }
    }
}
