using System;

namespace nsBELLATIA.nsFramework.ns20.nsEnum {
    /// <summary>
    /// Helper for enumerations.
    /// </summary>
    public static class TEnumHelper {
        /// <summary>
        /// Parses the name (or value) of an enum member into the enum type T.
        /// </summary>
        public static T Parse<T>(string AIValue) where T : struct {
            // Names are case-sensitive. A numeric string is accepted even if no member has that
            // value, and an unknown name throws ArgumentException.
            return (T)Enum.Parse(typeof(T), AIValue);
        }
    }
}
