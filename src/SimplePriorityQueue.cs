/*
 * Priority queue that keeps one list per value of an enum and serves items from the highest value
 * down. The constructor adds the lists to the dictionary in descending value order, and because it
 * is only added to there, enumerating its values follows that order in practice; Dequeue, ToArray
 * and enumeration all rely on that order. When threadSafe is set at construction, each public
 * member takes one lock on syncRoot; otherwise no locking is done at all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace QuareFen
{
    public class SimplePriorityQueue<TPriorityItem, TPriority> : IEnumerable<TPriorityItem> where TPriority : Enum
    {
        private readonly object syncRoot = new object();
        /// <summary>
        /// Fixed at construction; when false, an instance must not be used from more than one
        /// thread at a time.
        /// </summary>
        private bool threadSafe;
        /// <summary>
        /// Holds one list for each enum value, all created in the constructor, so any priority that
        /// is not a defined enum value is not a key and indexing with it throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<TPriority, List<TPriorityItem>> queues = new Dictionary<TPriority, List<TPriorityItem>>();

        public SimplePriorityQueue(bool threadSafe)
        {
            // Enum.GetValues sorts by underlying value, so after Reverse an enum Low=0, Normal=1,
            // High=2 yields High, Normal, Low, and Dequeue drains High first.
            var priorities = Enum.GetValues(typeof(TPriority))
                                    .Cast<TPriority>()
                                        .Reverse();

            foreach (var priority in priorities)
            {
                queues.Add(priority, new List<TPriorityItem>());
            }

            this.threadSafe = threadSafe;
        }

        /// <summary>
        /// Sums the sizes of all per-priority lists; when threadSafe is set, the sum is taken under
        /// the lock so no list changes partway through.
        /// </summary>
        public int Count
        {
            get
            {
                int count = 0;

                if (threadSafe)
                {
                    lock (syncRoot)
                    {
                        foreach (var queue in queues.Values)
                        {
                            count += queue.Count;
                        }
                    }
                }
                else
                {
                    foreach (var queue in queues.Values)
                    {
                        count += queue.Count;
                    }
                }

                return count;
            }
        }

        public void Add(TPriorityItem item, TPriority priority)
        {
            // Null items are rejected, which keeps the default that Dequeue returns for an empty
            // queue distinct from any stored item when TPriorityItem is a reference type.
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (threadSafe)
            {
                lock (syncRoot)
                {
                    // Appending keeps items of equal priority first-in first-out; duplicates are
                    // allowed.
                    queues[priority].Add(item);
                }
            }
            else
            {
                queues[priority].Add(item);
            }
        }

        public void InsertFirst(TPriorityItem item, TPriority priority)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (threadSafe)
            {
                lock (syncRoot)
                {
                    // Index 0 puts the item ahead of everything else of its priority, so Dequeue
                    // takes it next from that list; the insert shifts the whole list.
                    queues[priority].Insert(0, item);
                }
            }
            else
            {
                queues[priority].Insert(0, item);
            }
        }

        public bool Remove(TPriorityItem item, TPriority priority)
        {
            if (threadSafe)
            {
                lock (syncRoot)
                {
                    // Removes only the first match under the default equality comparer, and only
                    // from the given priority's list; an item stored under another priority yields
                    // false.
                    return queues[priority].Remove(item);
                }
            }
            else
            {
                return queues[priority].Remove(item);
            }
        }

        /// <summary>
        /// Returns default(TPriorityItem) rather than throwing when every list is empty.
        /// </summary>
        public TPriorityItem Dequeue()
        {
            var result = default(TPriorityItem);

            if (threadSafe)
            {
                lock (syncRoot)
                {
                    result = DequeueInternal();
                }
            }
            else
            {
                result = DequeueInternal();
            }

            return result;
        }

        public void ClearQueue(TPriority priority)
        {
            if (threadSafe)
            {
                lock (syncRoot)
                {
                    queues[priority].Clear();
                }
            }
            else
            {
                queues[priority].Clear();
            }
        }

        /// <summary>
        /// Builds the snapshot highest priority first, each list in stored order, under the lock
        /// when threadSafe is set, so the copy reflects a single moment.
        /// </summary>
        public TPriorityItem[] ToArray()
        {
            var arrayList = new List<TPriorityItem>();

            if (threadSafe)
            {
                lock (syncRoot)
                {
                    foreach (var queue in queues.Values)
                    {
                        foreach (var item in queue)
                        {
                            arrayList.Add(item);
                        }
                    }
                }
            }
            else
            {
                foreach (var queue in queues.Values)
                {
                    foreach (var item in queue)
                    {
                        arrayList.Add(item);
                    }
                }
            }

            return arrayList.ToArray();
        }

        /// <summary>
        /// As an iterator, this takes the lock on the first MoveNext and holds it until enumeration
        /// ends or the enumerator is disposed, blocking other threads meanwhile; the lock is
        /// reentrant, but changing a list from inside the loop makes the List enumerator throw
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator<TPriorityItem> GetEnumerator()
        {
            if (threadSafe)
            {
                lock (syncRoot)
                {
                    foreach (var subqueue in queues.Values)
                    {
                        foreach (TPriorityItem item in subqueue)
                        {
                            yield return item;
                        }
                    }
                }
            }
            else
            {
                foreach (var subqueue in queues.Values)
                {
                    foreach (TPriorityItem item in subqueue)
                    {
                        yield return item;
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Takes the head of the first non-empty list in dictionary order. Example: High is empty,
        /// Normal holds [a, b] and Low holds [c]; this returns a and leaves Normal with [b].
        /// Callers must hold the lock when threadSafe is set.
        /// </summary>
        private TPriorityItem DequeueInternal()
        {
            foreach (var subqueue in queues.Values)
            {
                if (subqueue.Count() > 0)
                {
                    var result = subqueue.First();
                    // RemoveAt(0) shifts the remaining elements down one slot, so each dequeue
                    // costs time linear in that list's length.
                    subqueue.RemoveAt(0);
                    return result;
                }
            }

            return default(TPriorityItem);
        }
    }
}
