/*
 * Provides a shared IErrorHandler whose HandleError discards every exception passed to it.
 */
using System;

namespace QuareFen
{
    public sealed class ErrorHandler : IErrorHandler
    {
        public static IErrorHandler DoNothing = new ErrorHandler();

        private ErrorHandler()
        {
        }

        public void HandleError(Exception ex)
        {
        }
    }
}
