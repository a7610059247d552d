/*
 * Returns true at the first needle that occurs in the haystack as an ordinal substring; an empty
 * needle list returns false.
 */
using System.Collections.Generic;

namespace QUANOLIO_RICH.classes.utils {
    public static class StringUtils {
        public static bool ContainsAny(string haystack, List<string> needles) {
            foreach (string needle in needles) {
                if (haystack.Contains(needle)) {
                    return true;
                }
            }
            return false;
        }
    }
}
