/*
 * String extensions: a null-or-empty test and an equality test.
 */
using System;

namespace ACME.Base {
    public static class StringUtil {
        public static bool IsNullOrEmpty(this string value) {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsEqual(this string value1, string value2, bool ignoreCase = false) {
            // Any null argument returns false, even when both are null.
            if (value1 == null || value2 == null) { return false; }
            if (ignoreCase) {
                value1 = value1.ToLower();
                value2 = value2.ToLower();
            }
            // CompareTo compares by the current culture, so this is not an ordinal match.
            return value1.CompareTo(value2) == 0;
        }
    }
}
