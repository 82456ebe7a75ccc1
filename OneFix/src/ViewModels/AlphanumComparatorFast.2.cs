using System;
using System.Collections.Generic;

namespace OneFix.ViewModels
{
    public class AlphanumComparatorFast : IComparer<string>
    {
        /// <summary>
        /// Splits each string into runs of digits and non-digits and compares run by run, so
        /// "file2" sorts before "file10".
        /// </summary>
        public int Compare(string s1, string s2)
        {
            // A null string sorts after any non-null string. Two nulls count as equal.
            if (s1 == null)
            {
                return s2 == null ? 0 : 1;
            }

            if (s2 == null)
            {
                return -1;
            }

            int len1 = s1.Length;
            int len2 = s2.Length;
            int marker1 = 0;
            int marker2 = 0;

            // Walk through two the strings with two markers.
            while (marker1 < len1 && marker2 < len2)
            {
                char ch1 = s1[marker1];
                char ch2 = s2[marker2];

                // Some buffers we can build up characters in for each chunk.
                char[] space1 = new char[len1];
                int loc1 = 0;
                char[] space2 = new char[len2];
                int loc2 = 0;

                // Walk through all following characters that are digits or
                // characters in BOTH strings starting at the appropriate marker.
                // Collect char arrays.
                do
                {
                    space1[loc1++] = ch1;
                    marker1++;

                    if (marker1 < len1)
                    {
                        ch1 = s1[marker1];
                    }
                    else
                    {
                        break;
                    }
                } while (char.IsDigit(ch1) == char.IsDigit(space1[0]));

                do
                {
                    space2[loc2++] = ch2;
                    marker2++;

                    if (marker2 < len2)
                    {
                        ch2 = s2[marker2];
                    }
                    else
                    {
                        break;
                    }
                } while (char.IsDigit(ch2) == char.IsDigit(space2[0]));

                // If we have collected numbers, compare them numerically.
                // Otherwise, if we have strings, compare them alphabetically.
                string str1 = new string(space1);
                string str2 = new string(space2);

                int result;

                // Only compares numerically when both runs are digits. A digit run against a text
                // run uses the string comparison.
                if (char.IsDigit(space1[0]) && char.IsDigit(space2[0]))
                {
                    long thisNumericChunk = CanvaTool.Translators.ConvertStringToLongAlwaysInvariant(str1);
                    long thatNumericChunk = CanvaTool.Translators.ConvertStringToLongAlwaysInvariant(str2);
                    result = thisNumericChunk.CompareTo(thatNumericChunk);
                }
                else
                {
                    // Culture-sensitive comparison of the text runs.
                    result = string.Compare(str1, str2);
                }

                if (result != 0)
                {
                    return result;
                }
            }
            // When every compared run is equal, the shorter string sorts first, e.g. "a1" comes
            // before "a1b".
            return len1 - len2;
        }
    }
}
