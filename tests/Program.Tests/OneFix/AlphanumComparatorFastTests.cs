/*
 * Checks AlphanumComparatorFast through List.Sort and direct Compare calls: digit runs are ordered
 * by numeric value, and nulls, over-long numbers and mixed runs fall into fixed places.
 */
using System.Collections.Generic;
using OneFix.ViewModels;
using Xunit;

namespace Program.Tests.OneFix
{
    // OneFix's natural sort of file names (the copy built, ListerEntry.2.cs and its siblings).
    public class AlphanumComparatorFastTests
    {
        private static List<string> Sorted(params string[] names)
        {
            var list = new List<string>(names);
            list.Sort(new AlphanumComparatorFast());
            return list;
        }

        [Fact]
        public void NumbersSortByValue()
        {
            Assert.Equal(new[] { "img1.jpg", "img2.jpg", "img10.jpg", "img100.jpg" },
                Sorted("img10.jpg", "img100.jpg", "img2.jpg", "img1.jpg"));
        }

        [Fact]
        public void NullSortsAfterANameAndTwoNullsAreEqual()
        {
            var comparer = new AlphanumComparatorFast();
            // Compare returns exactly 1, -1 or 0 here, so a null name goes to the end of a sorted
            // list.
            Assert.Equal(1, comparer.Compare(null, "a"));
            Assert.Equal(-1, comparer.Compare("a", null));
            Assert.Equal(0, comparer.Compare(null, null));
        }

        [Fact]
        public void DigitRunsLongerThanALongDoNotThrow()
        {
            var comparer = new AlphanumComparatorFast();
            // Forty nines cannot fit in a long, yet the run must still rank above 7 without
            // throwing.
            string huge = "scan" + new string('9', 40);
            Assert.True(comparer.Compare("scan7", huge) < 0);
            Assert.True(comparer.Compare(huge, "scan7") > 0);
        }

        [Fact]
        public void EqualRunsPutTheShorterNameFirst()
        {
            var comparer = new AlphanumComparatorFast();
            // When "a" and "1" match, the name that runs out of characters first sorts first.
            Assert.True(comparer.Compare("a1", "a1b") < 0);
            Assert.Equal(0, comparer.Compare("a1", "a1"));
        }

        [Fact]
        public void DigitRunAgainstTextRunComparesAsText()
        {
            // "2" against "first" is compared as text, and '2' sorts before 'f'.
            Assert.Equal(new[] { "2nd", "first" }, Sorted("first", "2nd"));
        }
    }
}
