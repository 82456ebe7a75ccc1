/*
 * Compress followed by Decompress must return the exact input, including accented letters, a dash,
 * quotes and braces. Decompress throws FormatException on input that is not Base64. SmartJoin
 * drops null, empty and blank values and trims the others. Pluralize adds "s" only when the word
 * does not already end in it.
 */
using System;
using Telranix.SolneVo.Core;
using Xunit;

namespace Program.Tests.Core
{
    public class StringExtensionsTests
    {
        [Fact]
        public void CompressedTextComesBackUnchanged()
        {
            const string text = "Ciel d'été – Sky \"replacement\" settings { \"Exposure\": 0.5 }";

            string compressed = text.Compress();

            Assert.NotEqual(text, compressed);
            Assert.Equal(text, compressed.Decompress());
        }

        [Fact]
        public void DecompressRefusesTextThatIsNotBase64()
        {
            Assert.Throws<FormatException>(() => "not base64!".Decompress());
        }

        [Fact]
        public void SmartJoinSkipsBlankValuesAndTrimsTheRest()
        {
            Assert.Equal("a, b", StringExtensions.SmartJoin(", ", " a ", null, "", "  ", "b"));
            // When every value is blank the result is null, not an empty string.
            Assert.Null(StringExtensions.SmartJoin(", ", null, " "));
        }

        [Theory]
        [InlineData("frame", "frames")]
        [InlineData("frames", "frames")]
        public void PluralizeAddsTheEndingOnce(string word, string expected)
        {
            Assert.Equal(expected, word.Pluralize());
        }
    }
}
