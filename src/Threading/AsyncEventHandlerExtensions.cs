/*
 * Raises async events by awaiting each subscribed handler in turn, so each handler starts only
 * after the previous one's task has completed.
 */
using System.Threading.Tasks;

namespace QuareFen.Threading
{
    public static class AsyncEventHandlerExtensions
    {
        public static async Task InvokeAsync<TEventArgs>(
            this AsyncEventHandler<TEventArgs> asyncEventHandler, object sender, TEventArgs eventArgs)
        {
            // Invoking a multicast delegate directly would start all handlers and return only the
            // last task, so the subscribers are split out; a null handler throws
            // NullReferenceException here.
            var delegates = asyncEventHandler.GetInvocationList();
            for (int i = 0; i < delegates.Length; i++)
            {
                // If a handler throws or its task faults, the loop stops and later handlers are
                // not called.
                await ((AsyncEventHandler<TEventArgs>)delegates[i]).Invoke(sender, eventArgs);
            }
        }

        public static async Task InvokeAsync(
            this AsyncEventHandler asyncEventHandler, object sender, System.EventArgs eventArgs)
        {
            var delegates = asyncEventHandler.GetInvocationList();
            for (int i = 0; i < delegates.Length; i++)
            {
                await ((AsyncEventHandler)delegates[i]).Invoke(sender, eventArgs);
            }
        }
    }
}
