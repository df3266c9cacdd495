/*
 * String helpers used when building criteria and setting property values: capping length, checking
 * ordinal inequality and escaping single quotes for criteria literals.
 */
using System;

namespace com.eldeto.scom.SMCOMAPI
{
    public static class StringExt
    {
        public static string Truncate(this string value, int maxLength = 255)
        {
            // Null and empty strings pass through unchanged; for example, "abcdef".Truncate(3)
            // gives "abc".
            if (string.IsNullOrEmpty(value)) return value;
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);
        }

        /// <summary>
        /// The negation of string.Equals: ordinal and case-sensitive.
        /// </summary>
        public static bool NotEquals(this string value, string other)
        {
            // The value must not be null, because Equals is called on it.
            return !value.Equals(other);
        }

        public static string EscapeCriteria(this string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            // For example, it's becomes it''s.
            return value.Replace("'", "''");
        }
    }
}
