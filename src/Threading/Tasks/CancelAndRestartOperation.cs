using System.Threading;

namespace QuareFen.Threading.Tasks
{
    /// <summary>
    /// Holds one current operation. Starting a new one cancels the previous one.
    /// </summary>
    public class CancelAndRestartOperation
    {
        public bool Processing { get; private set; }
        private CancellationTokenSource cts;

        /// <summary>
        /// Returns a cancellation token source after cancelling previous processes and saving as current source.
        /// </summary>
        /// <returns>The cancellation token source that needs to be used in the operation.</returns>
        public CancellationTokenSource BeginOperation()
        {
            if (cts != null)
            {
                // The old source is cancelled but not disposed here, since its operation may still
                // hold the token.
                cts.Cancel();
            }

            cts = new CancellationTokenSource();
            Processing = true;

            return cts;
        }

        /// <summary>
        /// Clears the current cancellation token source if it is the same cancellation token source as the received parameter.
        /// </summary>
        /// <param name="cancellationTokenSource">The source used in the cancellation token.</param>
        public void EndOperation(CancellationTokenSource cancellationTokenSource)
        {
            // A stale operation ending late cannot clear a newer one. Only the current source
            // resets Processing.
            if (cts == cancellationTokenSource)
            {
                cts = null;
                Processing = false;
            }
        }
    }
}
