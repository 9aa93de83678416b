/*
 * Checks that HasPackageIdentity follows the PACKAGE_FULL_NAME environment variable. The test sets
 * and clears the variable through libc, so it needs a platform where libc resolves.
 */
using System.Runtime.InteropServices;
using QuareFen.Threading;
using Xunit;

namespace QuareFen.Tests.Threading
{
    public class ProcessTests
    {
        // Environment.SetEnvironmentVariable does not reach the native environment on Linux.
        [DllImport("libc", EntryPoint = "setenv")]
        private static extern int SetEnv(string name, string value, int overwrite);

        [DllImport("libc", EntryPoint = "unsetenv")]
        private static extern int UnsetEnv(string name);

        [Fact]
        public void HasPackageIdentityFollowsThePackageFullName()
        {
            // Clearing first stops a value inherited from the test host from deciding the first
            // assertion.
            UnsetEnv("PACKAGE_FULL_NAME");
            Assert.False(Process.HasPackageIdentity());

            // The last argument, 1, replaces any existing value.
            SetEnv("PACKAGE_FULL_NAME", "QuareFen.Sample_1.0.0.0_x64__abc", 1);
            try
            {
                Assert.True(Process.HasPackageIdentity());
            }
            finally
            {
                // Clears the variable even when the assertion fails, so later tests see no package
                // identity.
                UnsetEnv("PACKAGE_FULL_NAME");
            }
        }
    }
}
