/*
 * Extension methods on Task that run work fire-and-forget while routing its failure, stop waiting
 * once a cancellation token fires, and swallow cancellation or all exceptions. The
 * DoNotWaitIfCancelled overloads race the work against a task that a token registration cancels,
 * and pass the abandoned work task to the parameterless Forget so its exceptions are observed.
 */
using QuareFen;
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;

public static class TaskExtensions
{
    /// <summary>
    /// The method returns to the caller at the first await; the catch also receives a cancelled
    /// task's OperationCanceledException and passes it to the handler.
    /// </summary>
    public static async void Forget(this Task task, IErrorHandler errorHandler)
    {
        Guard.ArgumentIsNotNull(errorHandler);

        try
        {
            // ConfigureAwait(false) lets the handler run on a pool thread instead of posting back
            // to the caller's context.
            await task.ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            errorHandler?.HandleError(ex);
        }
    }

    /// <summary>
    /// Same as the error-handler overload, except that faults, including cancellation, are reported
    /// through LogError.
    /// </summary>
    public static async void Forget(this Task task, ILogger logger)
    {
        Guard.ArgumentIsNotNull(logger);

        try
        {
            await task.ConfigureAwait(false);
        }
        catch (Exception e)
        {
            logger?.LogError(e);
        }
    }

    /// <summary>
    /// Discards every failure, including cancellation, so the abandoned work in
    /// DoNotWaitIfCancelled never leaves an unobserved exception.
    /// </summary>
    public static async void Forget(this Task task)
    {
        try
        {
            await task.ConfigureAwait(false);
        }
        catch
        {
            return;
        }
    }

    /// <summary>
    /// If cancelToken was cancelled, this method will return the moment this happens, leaving the original task non-awaited.
    /// </summary>
    public static async Task DoNotWaitIfCancelled(this Task realWorkTask, CancellationToken token)
    {
        // tcs never gets a result; the only way it completes is by being cancelled when the token
        // fires, and an already-cancelled token runs the callback inside Register.
        var tcs = new TaskCompletionSource<bool>();
        // Disposing the registration when the method exits keeps the token from referencing tcs
        // after the race is over.
        using var registration = token.Register(() => tcs.TrySetCanceled());

        Task finishedTask = await Task.WhenAny(new Task[] { realWorkTask, tcs.Task });

        if (finishedTask == realWorkTask)
        {
            await finishedTask;
        }
        else if (finishedTask == tcs.Task)
        {
            // The work keeps running with no one awaiting it, and Forget observes any later fault.
            realWorkTask.Forget();
            // Awaiting the cancelled tcs throws TaskCanceledException to the caller.
            await tcs.Task;
        }
        else
        {
            throw new InvalidOperationException("None of the tasks finished. This must not happen.");
        }
    }

    /// <summary>
    /// Generic form of the same race; when the work wins, its result is returned.
    /// </summary>
    public static async Task<T> DoNotWaitIfCancelled<T>(this Task<T> realWorkTask, CancellationToken token)
    {
        var tcs = new TaskCompletionSource<T>();
        using var registration = token.Register(() => tcs.TrySetCanceled());

        Task<T> finishedTask = await Task.WhenAny(new[] { realWorkTask, tcs.Task });

        if (finishedTask == realWorkTask)
        {
            return await realWorkTask;
        }
        else if (finishedTask == tcs.Task)
        {
            realWorkTask.Forget();
            return await tcs.Task;
        }
        else
        {
            throw new InvalidOperationException("None of the tasks finished. This must not happen.");
        }
    }

    /// <summary>
    /// The action runs when the token fires, but this method still waits for task to finish. If
    /// task then fails while cancellation has been requested, the error is rethrown as
    /// OperationCanceledException carrying the token, with the original exception inside; otherwise
    /// it propagates unchanged.
    /// </summary>
    public static async Task<T> WithCancellation<T>(this Task<T> task, CancellationToken cancellationToken, Action action, bool useSynchronizationContext = true)
    {
        // When useSynchronizationContext is true, the callback runs on the context captured at
        // Register time.
        using (cancellationToken.Register(action, useSynchronizationContext))
        {
            try
            {
                return await task;
            }
            catch (Exception ex)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    throw new OperationCanceledException(ex.Message, ex, cancellationToken);
                }

                throw;
            }
        }
    }

    /// <summary>
    /// Swallows OperationCanceledException and TaskCanceledException, which derives from it; other
    /// faults still propagate.
    /// </summary>
    public static async Task IgnoreCancel(this Task task)
    {
        try
        {
            await task;
        }
        catch (OperationCanceledException)
        {

        }
    }

    /// <summary>
    /// Swallows every exception the awaited task rethrows.
    /// </summary>
    public static async Task IgnoreException(this Task task)
    {
        try
        {
            await task;
        }
        catch
        {
        }
    }
}
