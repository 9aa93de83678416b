/*
 * TaskScheduler that runs the tasks it receives by posting work to a single
 * SynchronizationContext. QueueTask stores each task in a concurrent queue and posts one callback
 * for it; each callback runs whatever task is at the queue's head, so tasks run in the order they
 * were queued.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen
{
    public sealed class SynchronizationContextTaskScheduler : TaskScheduler
    {
        private readonly ConcurrentQueue<Task> tasks;
        private readonly SynchronizationContext context;

        public SynchronizationContextTaskScheduler(SynchronizationContext context)
        {
            this.context = context ?? throw new ArgumentNullException(nameof(context));

            tasks = new ConcurrentQueue<Task>();
        }

        public override int MaximumConcurrencyLevel => 1;

        protected override void QueueTask(Task task)
        {
            tasks.Enqueue(task);
            // A callback may run a task queued by another call, but callbacks and queued tasks are
            // one-to-one, so each queued task is picked up once.
            context.Post(_ =>
            {
                if (tasks.TryDequeue(out Task next))
                {
                    TryExecuteTask(next);
                }
            }, null);
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            // Inlining is allowed only when the caller is already on the target context; a task
            // run this way stays in the queue, and TryExecuteTask returns false when its callback
            // later reaches it.
            return context == SynchronizationContext.Current && TryExecuteTask(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            // Returns a snapshot for debugger support; it can include tasks that have already run
            // inline.
            return tasks.ToArray();
        }
    }
}
