using System;

namespace CaldaVel.MiteTia.Common
{
    /// <summary>
    /// Enumeration helpers.
    /// </summary>
    public static class EnumExt
    {
        /// <summary>
        /// Converts the name or numeric value of an enumeration member (case insensitive) to the member.
        /// </summary>
        /// <typeparam name="T">The enumeration type.</typeparam>
        /// <param name="value">The name or value to convert.</param>
        /// <returns>The enumeration member.</returns>
        public static T Parse<T>(this string value) where T : struct
        {
            // Input is trimmed and matched ignoring case. A numeric string parses even when no
            // member has that value. Null input throws from Trim.
            return (T)Enum.Parse(typeof(T), value.Trim(), true);
        }
    }
}
