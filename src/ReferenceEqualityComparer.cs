/*
 * Equality comparer under which two references are equal only when they are the same object,
 * ignoring any Equals or GetHashCode override on T.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace QuareFen
{
    public sealed class ReferenceEqualityComparer<T> : IEqualityComparer<T> where T : class
    {
        private static readonly ReferenceEqualityComparer<T> instance = new ReferenceEqualityComparer<T>();

        public static ReferenceEqualityComparer<T> Instance => instance;

        public bool Equals(T left, T right)
        {
            return ReferenceEquals(left, right);
        }

        public int GetHashCode(T value)
        {
            // RuntimeHelpers.GetHashCode returns the identity hash, which stays consistent with
            // ReferenceEquals even when T overrides GetHashCode; null gives 0.
            return RuntimeHelpers.GetHashCode(value);
        }
    }
}
