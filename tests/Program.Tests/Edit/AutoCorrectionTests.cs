using System.Linq;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels;
using Xunit;

namespace Program.Tests.Edit
{
    // Auto correction without exposure fusion aims at the photo's tones moved towards an equalized
    // histogram; the estimate then fits the sliders to that target.
    public class AutoCorrectionTests
    {
        [Fact]
        public void ADarkPhotoIsAimedBrighter()
        {
            // Every pixel in the darkest quarter of the range.
            var histogram = new int[256];
            for (int i = 0; i < 64; i++)
            {
                histogram[i] = 100;
            }

            var curve = AutoCorrectionHelper.EqualizationCurve(histogram, 0.5);

            for (int i = 0; i < 64; i++)
            {
                Assert.True(curve[i] > (i + 0.5) / 256);
            }
            // Spread halfway: the brightest occupied bin goes from 0.25 to about 0.62.
            Assert.InRange(curve[63], 0.6, 0.63);
            // The curve never turns back, so the tones keep their order.
            Assert.True(curve.Zip(curve.Skip(1), (a, b) => a <= b).All(x => x));
        }

        [Fact]
        public void NoAmountOrNoPixelsKeepTheTones()
        {
            var histogram = new int[4] { 5, 0, 0, 7 };

            Assert.Equal(new[] { 0.125, 0.375, 0.625, 0.875 }, AutoCorrectionHelper.EqualizationCurve(histogram, 0.0));
            Assert.Equal(new[] { 0.125, 0.375, 0.625, 0.875 }, AutoCorrectionHelper.EqualizationCurve(new int[4], 0.5));
        }
    }
}
