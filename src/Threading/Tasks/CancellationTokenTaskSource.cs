/*
 * Turns a CancellationToken into a Task that is cancelled when the token is, and never completes
 * any other way. Dispose removes the token registration.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Threading.Tasks
{
    public sealed class CancellationTokenTaskSource : IDisposable
    {
        private readonly IDisposable registration;

        public CancellationTokenTaskSource(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                // Already cancelled: no registration is made, so Dispose has nothing to undo.
                Task = Task.FromCanceled(cancellationToken);
            }
            else
            {
                TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();
                registration = cancellationToken.Register(
                    () => tcs.TrySetCanceled(cancellationToken), useSynchronizationContext: false);
                Task = tcs.Task;
            }
        }

        public Task Task { get; private set; }

        public void Dispose()
        {
            registration?.Dispose();
        }
    }
}
