/*
 * Extension that treats a null List the same as an empty one.
 */
using System.Collections.Generic;

namespace ACME.Base {
    public static class CollectionUtil {
        public static bool IsNullOrEmpty<T>(this List<T> l) {
            return l == null || l.Count == 0;
        }
    }
}
