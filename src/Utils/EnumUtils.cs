/*
 * Checks whether a name is declared in an enum type, ignoring case by default, unlike
 * Enum.IsDefined with a string.
 */
using System;
using System.Linq;

namespace QuareFen.Utils
{
    public class EnumUtils
    {
        public static bool IsNameDefined(Type enumType, string name, StringComparison stringComparison = StringComparison.OrdinalIgnoreCase)
        {
            return Enum.GetNames(enumType).Any(definedName => definedName.Equals(name, stringComparison));
        }
    }
}
