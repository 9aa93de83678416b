/*
 * Removes the first occurrence of a reference from a Queue by rotating through it once, keeping
 * the remaining items in order.
 */
using System.Collections.Generic;

namespace QuareFen.Threading
{
    internal static class QueueExtensions
    {
        internal static bool RemoveMidQueue<T>(this Queue<T> queue, T valueToRemove) where T : class
        {
            var size = queue.Count;
            var i = 0;
            var removed = false;
            // Each of the original size items is dequeued once and requeued unless it is the first
            // match. Example: [a, b, a] with a gives [b, a] and true; == on a class-constrained T
            // compares references.
            while (i < size)
            {
                i++;
                var queueValue = queue.Dequeue();
                if (!removed && queueValue == valueToRemove)
                {
                    removed = true;
                    continue;
                }
                queue.Enqueue(queueValue);
            }
            return removed;
        }
    }
}
