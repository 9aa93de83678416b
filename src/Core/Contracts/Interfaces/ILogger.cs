using System;

namespace QuareFen.Core.Contracts.Interfaces
{
    /// <summary>
    /// Logs errors. The library's caller hands the implementation in.
    /// </summary>
    public interface ILogger
    {
        void LogError(Exception ex);
    }
}
