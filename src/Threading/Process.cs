/*
 * Reports whether the current process has a Windows app package identity by calling
 * GetCurrentPackageFullName, which Windows 7 and earlier lack, so on those versions it answers
 * false without calling it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace QuareFen.Threading
{
    public class Process
    {
        [DllImport("kernel32.dll", EntryPoint = "GetCurrentPackageFullName", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, StringBuilder packageFullName);

        private const long APPMODEL_ERROR_NO_PACKAGE = 15700L;

        public static bool HasPackageIdentity()
        {
            if (IsWindows7OrLower)
            {
                return false;
            }

            int length = 0;

            var sb = new StringBuilder(0);
            // A first call with a zero-length buffer obtains the required length, which is written
            // back into length.
            GetCurrentPackageFullName(ref length, sb);

            sb = new StringBuilder(length);
            // Only the no-package error code means there is no identity; success or any other
            // return value gives true.
            return (GetCurrentPackageFullName(ref length, sb) != APPMODEL_ERROR_NO_PACKAGE);
        }

        private static bool IsWindows7OrLower
        {
            get
            {
                int versionMajor = Environment.OSVersion.Version.Major;
                int versionMinor = Environment.OSVersion.Version.Minor;
                // Combines major and minor into one number; Windows 7 reports 6.1 and Windows 8
                // reports 6.2, so only 6.1 and below count.
                double version = versionMajor + (double)versionMinor / 10;
                return version <= 6.1;
            }
        }
    }
}
