/*
 * Checks that the Guard helpers throw only when their condition holds and carry the given name or
 * message.
 */
using System;
using Xunit;

namespace QuareFen.Tests
{
    public class GuardTests
    {
        [Fact]
        public void ArgumentIsNotNullThrowsOnlyForNull()
        {
            Guard.ArgumentIsNotNull("value");
            Assert.Equal("name", Assert.Throws<ArgumentNullException>(() => Guard.ArgumentIsNotNull(null, "name")).ParamName);
            // With no name given, the test expects the exception's ParamName to hold the default
            // text.
            Assert.Equal("Argument cannot be null", Assert.Throws<ArgumentNullException>(() => Guard.ArgumentIsNotNull(null)).ParamName);
        }

        [Fact]
        public void AgainstThrowsTheGivenExceptionWhenTheAssertionHolds()
        {
            // The first argument is the condition that triggers the throw, so false returns
            // quietly. The lambda overload evaluates its condition when called.
            Guard.Against<InvalidOperationException>(false, "no");
            Guard.Against<InvalidOperationException>(() => false, "no");
            Assert.Equal("yes", Assert.Throws<InvalidOperationException>(() => Guard.Against<InvalidOperationException>(true, "yes")).Message);
            Assert.Equal("yes", Assert.Throws<TimeoutException>(() => Guard.Against<TimeoutException>(() => true, "yes")).Message);
        }
    }
}
