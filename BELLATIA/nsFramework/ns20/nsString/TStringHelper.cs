using System;

namespace nsBELLATIA.nsFramework.ns20.nsString {
    /// <summary>
    /// Helper for strings which may be null or empty.
    /// </summary>
    public static class TStringHelper {
        /// <summary>
        /// Returns the value or String.Empty, if the value is null.
        /// </summary>
        public static string NullAsEmpty(string AIValue) {
            return NullAs(AIValue, String.Empty);
        }
        /// <summary>
        /// Returns the value or the default, if the value is null.
        /// </summary>
        public static string NullAs(string AIValue, string AIDefault) {
            return AIValue ?? AIDefault;
        }
        /// <summary>
        /// Returns the value or the default, if the value is null or empty.
        /// </summary>
        public static string NullOrEmptyAs(string AIValue, string AIDefault) {
            // Unlike NullAs, an empty string also falls back to the default.
            return String.IsNullOrEmpty(AIValue) ? AIDefault : AIValue;
        }
    }
}
