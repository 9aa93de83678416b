/*
 * Reports estimated progress for a task that has none of its own. A loop started without awaiting
 * raises the value in equal steps over the expected time while the caller awaits the task, and
 * endProgress is reported once the task completes.
 */
using System;
using System.Threading.Tasks;

namespace QuareFen.Threading.Tasks
{
    public class TaskWithProgressExecutor
    {
        public static async Task ExecuteTaskWithIncrementalProgressReporting(Task task, IProgress<float> progressFrom0To1, float initialProgress, float endProgress, TimeSpan expectedTime, int steps = 5)
        {
            // Not awaited, so the async void loop runs alongside the await below.
            UpdateProgressForTask(task, progressFrom0To1, initialProgress, endProgress, expectedTime, steps);

            await task;

            // A faulted or cancelled task rethrows at the await, so this report is then skipped.
            progressFrom0To1?.Report(endProgress);
        }

        public static async Task<TResult> ExecuteTaskWithResultWithIncrementalProgressReporting<TResult>(Task<TResult> task, IProgress<float> progressFrom0To1, float initialProgress, float endProgress, TimeSpan expectedTime, int steps = 5)
        {
            UpdateProgressForTask(task, progressFrom0To1, initialProgress, endProgress, expectedTime, steps);

            var result = await task;

            progressFrom0To1?.Report(endProgress);

            return result;
        }

        private static async void UpdateProgressForTask(Task task, IProgress<float> progressFrom0To1, float initialProgress, float endProgress, TimeSpan expectedTime, int steps = 5)
        {
            // Example: initial 0, end 1, 10 seconds and 5 steps give reports of 0, 0.2, 0.4, 0.6
            // and 0.8, two seconds apart; only the caller reports 1.
            var stepProgress = (endProgress - initialProgress) / steps;
            var stepTime = TimeSpan.FromMilliseconds(expectedTime.TotalMilliseconds / steps);

            var progress = initialProgress;
            for (int i = 0; i < steps; i++)
            {
                progressFrom0To1?.Report(progress);
                // Waits one step time or until the task ends, whichever comes first; a task that
                // takes longer than expectedTime stays at the last step value until it completes.
                var finishedTask = await Task.WhenAny(task, Task.Delay(stepTime));
                if (finishedTask == task)
                {
                    break;
                }
                progress += stepProgress;
            }
        }
    }
}
