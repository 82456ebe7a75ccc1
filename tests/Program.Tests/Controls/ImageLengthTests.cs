/*
 * Checks that ImageLength specs, parsed with the invariant culture, give the expected sizes and
 * scales for each spec form, enlarge only when marked with '!', compare equal when alike, and
 * reject bad specs and source sizes.
 */
using System;
using System.Globalization;
using Telranix.SolneVo.Controls;
using Xunit;

namespace Program.Tests.Controls
{
    // ImageLength sizes thumbnails, previews and exports: parse the spec, then compute the output size.
    public class ImageLengthTests
    {
        /// <summary>
        /// Parses the spec, then runs ComputeSize and returns its out width and height as a tuple,
        /// so each case fits in one assertion.
        /// </summary>
        private static (int, int) Size(string spec, int width, int height)
        {
            ImageLength.Parse(spec, CultureInfo.InvariantCulture).ComputeSize(width, height, out int w, out int h);
            return (w, h);
        }

        [Fact]
        public void WidthSpecScalesKeepingAspect()
        {
            // 800w on 4000×3000 scales by 800/4000 = 0.2 to 800×600; 900H scales by 900/3000 = 0.3
            // to 1200×900.
            Assert.Equal((800, 600), Size("800w", 4000, 3000));
            Assert.Equal((1200, 900), Size("900H", 4000, 3000));
            // On 3000×4000, 400l brings the 4000 side to 400 and 300s brings the 3000 side to 300,
            // both a scale of 0.1, so both give 300×400.
            Assert.Equal((300, 400), Size("400l", 3000, 4000));
            Assert.Equal((300, 400), Size("300s", 3000, 4000));
        }

        [Fact]
        public void BoxesFitUprightOrEitherWay()
        {
            // A 200 by 100 box on 4000×3000 takes min(200/4000, 100/3000) = 1/30, giving 133×100.
            Assert.Equal((133, 100), Size("200&100", 4000, 3000));
            // For the portrait case after this, the upright fit is min(200/3000, 100/4000) = 0.025
            // (75×100) and the turned fit is 1/30 (100×133).
            Assert.Equal((133, 100), Size("200|100", 4000, 3000));
            // Rotated fit: a portrait image in a landscape box keeps the larger of the two fits.
            Assert.Equal((100, 133), Size("200|100", 3000, 4000));
        }

        [Fact]
        public void MegapixelsAndPercent()
        {
            // 2mp of 12,000,000 pixels scales by √(2/12) ≈ 0.408, giving 1632.99×1224.74, rounded
            // to 1633×1225; 50% halves each side.
            Assert.Equal((1633, 1225), Size("2mp", 4000, 3000));
            Assert.Equal((2000, 1500), Size("50%", 4000, 3000));
        }

        [Fact]
        public void NoEnlargingUnlessMarked()
        {
            // 200w on a 100-wide image would scale by 2 but stays at 1.0; the '!' suffix allows
            // 2.0 and is kept by ToString.
            Assert.Equal(1.0, ImageLength.Parse("200w").ComputeScale(100, 50));
            Assert.Equal(2.0, ImageLength.Parse("200w!").ComputeScale(100, 50));
            Assert.Equal("200w!", ImageLength.Parse("200w!").ToString());
            Assert.Equal("50%", ImageLength.Parse("50%").ToString());
        }

        [Fact]
        public void SameSingleValueLengthsAreEqual()
        {
            // Single-value lengths carry NaN in Value2, which must not make them unequal.
            Assert.True(ImageLength.Parse("800w") == ImageLength.Parse("800w"));
            Assert.False(ImageLength.Parse("800w") != ImageLength.Parse("800w"));
            Assert.Equal(ImageLength.Thumbnail, ImageLength.Thumbnail);
        }

        [Fact]
        public void BadInputIsRejected()
        {
            // A failed TryParse leaves the result with LengthType None.
            Assert.False(ImageLength.TryParse("abc", out ImageLength result));
            Assert.Equal(ImageLengthType.None, result.LengthType);
            // A zero length throws, as does a two-value type given only one value.
            Assert.Throws<ArgumentOutOfRangeException>(() => new ImageLength(ImageLengthType.Width, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => new ImageLength(ImageLengthType.WidthAndHeight, 100));
            // A zero source width throws for a scaling spec, while Original returns 1.0 even for a
            // 0×0 source.
            Assert.Throws<ArgumentOutOfRangeException>(() => ImageLength.Parse("800w").ComputeScale(0, 100));
            Assert.Equal(1.0, ImageLength.Original.ComputeScale(0, 0));
        }
    }
}
