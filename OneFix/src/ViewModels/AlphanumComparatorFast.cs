/*
 * Sorts strings in natural order by splitting each into alternating runs of digits and non-digits,
 * then comparing the runs pairwise. Digit runs compare as numbers, so "file2" sorts before
 * "file10"; other runs use culture-sensitive string comparison. The first unequal pair decides the
 * result.
 */
using System;
using System.Collections.Generic;

namespace OneFix.ViewModels
{
    public class AlphanumComparatorFast : IComparer<string>
    {
        public int Compare(string s1, string s2)
        {
            var len1 = s1.Length;
            var len2 = s2.Length;
            var marker1 = 0;
            var marker2 = 0;

            while (marker1 < len1 && marker2 < len2)
            {
                var start1 = marker1;
                var isDigit1 = char.IsDigit(s1[marker1]);
                // A run ends at the first character whose digit-ness differs, so "ab12" yields
                // "ab", then "12".
                while (marker1 < len1 && char.IsDigit(s1[marker1]) == isDigit1)
                    marker1++;

                var start2 = marker2;
                var isDigit2 = char.IsDigit(s2[marker2]);
                while (marker2 < len2 && char.IsDigit(s2[marker2]) == isDigit2)
                    marker2++;

                var chunk1 = s1.Substring(start1, marker1 - start1);
                var chunk2 = s2.Substring(start2, marker2 - start2);

                int result;
                if (isDigit1 && isDigit2)
                    result = long.Parse(chunk1).CompareTo(long.Parse(chunk2));
                else
                    result = chunk1.CompareTo(chunk2);

                if (result != 0)
                    return result;
            }

            // All compared runs matched, so the string with text left sorts later: "a1" before
            // "a1b".
            if (marker1 < len1)
                return 1;
            if (marker2 < len2)
                return -1;

            return 0;
        }
    }
}
