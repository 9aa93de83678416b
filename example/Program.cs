/*
 * Reads command-line arguments of the form item:priority into a priority queue and prints the
 * items as they are dequeued. It then lets a task fail without awaiting it, waits until the error
 * handler has printed the failure, and prints the application version and whether the process has
 * a package identity. An argument whose priority part is not a name of Priority is reported and
 * skipped.
 */
using System;
using System.Threading.Tasks;
using QuareFen.Threading;
using QuareFen.Utils;

namespace QuareFen.Example
{
    public enum Priority
    {
        Low,
        Normal,
        High
    }

    /// <summary>
    /// Prints each error it is handed.
    /// </summary>
    public sealed class ConsoleErrorHandler : IErrorHandler
    {
        /// <summary>
        /// Handled completes on the first HandleError call, and TrySetResult does not throw if more
        /// errors arrive later.
        /// </summary>
        private readonly TaskCompletionSource<bool> handled = new TaskCompletionSource<bool>();

        public Task Handled => handled.Task;

        public void HandleError(Exception ex)
        {
            Console.WriteLine("Forgotten task failed: " + ex.Message);
            handled.TrySetResult(true);
        }
    }

    public static class Program
    {
        /// <summary>
        /// Each argument is item:priority, e.g. apple:High.
        /// </summary>
        public static async Task Main(string[] args)
        {
            var queue = new SimplePriorityQueue<string, Priority>(false);
            foreach (var arg in args)
            {
                var parts = arg.Split(':');
                // Splitting "a:b:c" gives three parts, so an item that contains a colon is
                // skipped. IsNameDefined ignores case by default and rejects numeric text such as
                // "1", which Enum.Parse would accept. Enum.Parse also ignores case, so
                // "apple:high" is read as High.
                if (parts.Length != 2 || !EnumUtils.IsNameDefined(typeof(Priority), parts[1]))
                {
                    Console.WriteLine("Skipped " + arg + ": the priority is not one of " + string.Join(", ", Enum.GetNames(typeof(Priority))));
                    continue;
                }

                queue.Add(parts[0], (Priority)Enum.Parse(typeof(Priority), parts[1], true));
            }

            string item;
            // Dequeue returns null once the queue is empty, which ends the loop. A null item can't
            // end it early, because Add rejects null.
            while ((item = queue.Dequeue()) != null)
            {
                Console.WriteLine(item);
            }

            var errorHandler = new ConsoleErrorHandler();
            Task.Run(() => throw new InvalidOperationException("no network")).Forget(errorHandler);
            // Awaiting here prints the failure before the version lines and keeps Main from
            // returning before the fault is handled.
            await errorHandler.Handled;

            Console.WriteLine("Application version: " + ApplicationUtils.GetApplicationVersion());
            Console.WriteLine("Has package identity: " + Process.HasPackageIdentity());
        }
    }
}
