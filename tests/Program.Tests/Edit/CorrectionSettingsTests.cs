using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections;
using Xunit;

namespace Program.Tests.Edit
{
    // Which corrections reach the render chain. The Pro corrections (sharpen, denoise, grain,
    // tilt-shift) bring the watermark under a Standard licence only when they affect the render.
    public class CorrectionSettingsTests
    {
        [Fact]
        public void AnInactiveAdjustmentReportsNoStep()
        {
            // New corrections start active; a switched-off one keeps its values but renders nothing.
            var adjustment = new AdjustmentSettings { IsActive = false, Exposure = 0.5, Shadows = 0.2, Vibrance = 0.3 };

            Assert.False(adjustment.HasExposure);
            Assert.False(adjustment.HasShadowsOrHighlights);
            Assert.False(adjustment.HasVibrance);
            Assert.False(adjustment.AffectsRender);
        }

        [Fact]
        public void ShadowsAndHighlightsShareOneStep()
        {
            var adjustment = new AdjustmentSettings { Highlights = -0.4 };

            Assert.True(adjustment.HasShadowsOrHighlights);
            Assert.False(adjustment.HasExposure);
            Assert.False(adjustment.HasBlacksOrWhites);
        }

        [Fact]
        public void SecondarySettingsAloneLeaveTheProCorrectionsOut()
        {
            // Only the sharpen amount and the denoise sigmas change the image.
            var sharpen = new SharpenSettings { IsActive = true, Radius = 3, ReduceNoise = 0.5 };
            var denoise = new DenoiseSettings { IsActive = true, Lambda = 40 };

            Assert.False(sharpen.AffectsRender);
            Assert.False(denoise.AffectsRender);

            sharpen.Amount = 0.6;
            denoise.SigmaColor = 0.1;

            Assert.True(sharpen.AffectsRender);
            Assert.True(denoise.AffectsRender);
        }
    }
}
