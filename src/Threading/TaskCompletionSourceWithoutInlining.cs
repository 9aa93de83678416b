/*
 * TaskCompletionSource whose continuations run asynchronously unless the caller allows inlining;
 * the base constructor gets options with RunContinuationsAsynchronously added or removed
 * accordingly.
 */
using System.Threading.Tasks;

namespace QuareFen.Threading
{
    internal class TaskCompletionSourceWithoutInlining<T> : TaskCompletionSource<T>
    {
        private readonly Task<T> exposedTask;

        internal TaskCompletionSourceWithoutInlining(bool allowInliningContinuations, TaskCreationOptions options = TaskCreationOptions.None, object state = null) :
             base(state, AdjustFlags(options, allowInliningContinuations))
        {
            exposedTask = base.Task;
        }

        private static TaskCreationOptions AdjustFlags(TaskCreationOptions options, bool allowInliningContinuations)
        {
            if (!allowInliningContinuations)
            {
                // With this flag, completing the source queues continuations instead of running
                // them on the completing thread.
                return options | TaskCreationOptions.RunContinuationsAsynchronously;
            }

            // Clear RunContinuationsAsynchronously flag
            return options & ~TaskCreationOptions.RunContinuationsAsynchronously;
        }

        /// <summary>
        /// new hides the base Task property, so this getter is used only through a reference typed
        /// as this class.
        /// </summary>
        internal new Task<T> Task
        {
            get
            {
                return base.Task.IsCompleted ? base.Task : exposedTask;
            }
        }
    }
}
