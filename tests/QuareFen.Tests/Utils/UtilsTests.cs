/*
 * Checks the reflection and enum helpers: mapping property accessors to property names, reading
 * the entry assembly's version, and matching enum names.
 */
using System;
using System.Reflection;
using QuareFen.Utils;
using Xunit;

namespace QuareFen.Tests.Utils
{
    public class ApplicationUtilsTests
    {
        /// <summary>
        /// Exists only to supply a getter and a setter to the test below.
        /// </summary>
        public string Title { get; set; }

        [Fact]
        public void GetPropertyNameDropsTheAccessorPrefix()
        {
            var property = typeof(ApplicationUtilsTests).GetProperty(nameof(Title));

            // The accessor methods are named get_Title and set_Title, and both must map to Title.
            Assert.Equal("Title", property.GetMethod.GetPropertyName());
            Assert.Equal("Title", property.SetMethod.GetPropertyName());
        }

        [Fact]
        public void ApplicationVersionIsTheEntryAssemblysNotTheLibrarys()
        {
            var entryVersion = Assembly.GetEntryAssembly().GetName().Version;

            Assert.Equal(entryVersion, ApplicationUtils.GetCurrentApplicationVersion());
            Assert.Equal(entryVersion.ToString(), ApplicationUtils.GetApplicationVersion());
            // Ensures the helper reads the entry assembly and not the library's own assembly,
            // since the two versions differ.
            Assert.NotEqual(typeof(ApplicationUtils).Assembly.GetName().Version, entryVersion);
        }
    }

    public class EnumUtilsTests
    {
        [Fact]
        public void IsNameDefinedMatchesDeclaredNamesIgnoringCaseByDefault()
        {
            // The default comparison ignores case and the ordinal one does not. "1" is a value,
            // not a declared name, so it is rejected.
            Assert.True(EnumUtils.IsNameDefined(typeof(DayOfWeek), "monday"));
            Assert.False(EnumUtils.IsNameDefined(typeof(DayOfWeek), "monday", StringComparison.Ordinal));
            Assert.False(EnumUtils.IsNameDefined(typeof(DayOfWeek), "1"));
        }
    }
}
