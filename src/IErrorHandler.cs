using System;

namespace QuareFen
{
    /// <summary>
    /// Receives the errors that a caller does not rethrow, e.g. those of a forgotten task.
    /// </summary>
    public interface IErrorHandler
    {
        void HandleError(Exception ex);
    }
}
