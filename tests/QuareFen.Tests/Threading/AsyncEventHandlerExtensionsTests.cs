/*
 * Checks that InvokeAsync runs the handlers of a multicast async event one after another, awaiting
 * each before the next, and that a fault stops the rest.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuareFen.Threading;
using Xunit;

namespace QuareFen.Tests.Threading
{
    public class AsyncEventHandlerExtensionsTests
    {
        [Fact]
        public async Task InvokeAsyncAwaitsHandlersOneAtATimeInOrder()
        {
            var calls = new List<string>();
            AsyncEventHandler<int> handler = async (sender, e) =>
            {
                // The delay makes the first handler finish after the second would have, if they
                // ran at once. The expected order proves each handler is awaited in turn.
                await Task.Delay(20);
                calls.Add("first " + e);
            };
            handler += (sender, e) =>
            {
                calls.Add("second " + e);
                return Task.CompletedTask;
            };

            await handler.InvokeAsync(this, 5);

            Assert.Equal(new[] { "first 5", "second 5" }, calls);
        }

        [Fact]
        public async Task AFaultStopsTheRemainingHandlers()
        {
            var calls = new List<string>();
            // The first handler faults, so the second must not run and the original exception type
            // must reach the caller.
            AsyncEventHandler handler = (sender, e) => Task.FromException(new InvalidOperationException());
            handler += (sender, e) =>
            {
                calls.Add("second");
                return Task.CompletedTask;
            };

            await Assert.ThrowsAsync<InvalidOperationException>(
                () => handler.InvokeAsync(this, EventArgs.Empty));
            Assert.Empty(calls);
        }
    }
}
