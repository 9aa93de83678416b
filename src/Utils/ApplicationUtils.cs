/*
 * Reflection helpers that give a property name from an accessor method and the entry assembly's
 * version.
 */
using System.Reflection;

namespace QuareFen.Utils
{
    public static class ApplicationUtils
    {
        public static string GetPropertyName(this MethodBase methodBase)
        {
            // Drops the first four characters, so get_Title gives Title; a name shorter than four
            // characters makes Substring throw ArgumentOutOfRangeException.
            return methodBase.Name.Substring(4);
        }

        public static string GetApplicationVersion()
        {
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Gets the current application version.
        /// </summary>
        /// <returns>The current application version.</returns>
        public static System.Version GetCurrentApplicationVersion()
        {
            return Assembly.GetEntryAssembly().GetName().Version;
        }
    }
}
