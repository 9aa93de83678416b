/*
 * Checks that throw when a value is null or when a condition holds, creating the exception of the
 * requested type by reflection.
 */
using System;

namespace QuareFen
{
    public static class Guard
    {
        public static void ArgumentIsNotNull(object value)
        {
            // This overload passes its message text as the single string argument of
            // ArgumentNullException, which that constructor takes as the parameter name.
            ArgumentIsNotNull(value, "Argument cannot be null");
        }

        public static void ArgumentIsNotNull(object value, string argument)
        {
            if (value == null)
            {
                throw new ArgumentNullException(argument);
            }
        }

        public static void Against<TException>(bool assertion, string message)
        where TException : Exception
        {
            if (assertion)
            {
                // Activator needs a public constructor on TException that takes one string; a type
                // without one makes CreateInstance throw MissingMethodException.
                throw (TException)Activator.CreateInstance(typeof(TException), message);
            }
        }

        public static void Against<TException>(Func<bool> assertion, string message)
        where TException : Exception
        {
            // The delegate is evaluated only here, so the condition is computed only when the
            // guard runs.
            if (assertion.Invoke())
            {
                throw (TException)Activator.CreateInstance(typeof(TException), message);
            }
        }
    }
}
