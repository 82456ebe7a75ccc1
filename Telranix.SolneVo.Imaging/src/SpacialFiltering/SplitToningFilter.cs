using System;
using System.Windows.Media;
using System.Windows;
using Telranix.SolneVo.Imaging.Interop;

namespace Telranix.SolneVo.Imaging.SpacialFiltering
{
    /// <summary>
    /// Split the color toning in the highlights and shadows.
    /// </summary>
    public class SplitToningFilter : OperatorBase
    {
        public int ShadowHue { get; set; }

        public int ShadowSaturation { get; set; }

        public int HighlightHue { get; set; }

        public int HighlightSaturation { get; set; }

        public int Balance { get; set; }


        /// <summary>
        /// Only the two hues are set here; the saturations and Balance start at 0.
        /// </summary>
        public SplitToningFilter()
        {
            HighlightHue = 0;
            ShadowHue = 122;
        }

        public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, LocalAdjustmentsMask binaryMask)
        {
            FilterPixels(sourceData, regionOfInterest, binaryMask?.Buffer ?? IntPtr.Zero, binaryMask?.Stride ?? 0, CreateFilter(sourceData));
        }

        public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, AdjustmentsMask binaryMask)
        {
            FilterPixels(sourceData, regionOfInterest, binaryMask?.Buffer ?? IntPtr.Zero, binaryMask?.BufferStride ?? 0, CreateFilter(sourceData));
        }

        /// <summary>
        /// Tints pixels darker than the split point toward ShadowHue and brighter ones toward
        /// HighlightHue. Hues are in degrees, saturations in 0..100 and Balance in -100..100 moves
        /// the split point (0 puts it at mid-gray; positive values give the shadows more room).
        /// The tint grows with the distance from the split point.
        /// </summary>
        private unsafe PixelFilter CreateFilter(SourceData sourceData)
        {
            bool bgr = sourceData.Format.IsBgr();
            double split = Math.Min(0.99, Math.Max(0.01, 0.5 + Balance / 200.0));
            double[] shadow = HueToRgb(ShadowHue);
            double[] highlight = HueToRgb(HighlightHue);
            double shadowAmount = ShadowSaturation / 100.0;
            double highlightAmount = HighlightSaturation / 100.0;
            return pixel =>
            {
                int r = bgr ? 2 : 0;
                int b = bgr ? 0 : 2;
                double luminance = (0.299 * pixel[r] + 0.587 * pixel[1] + 0.114 * pixel[b]) / 255.0;
                double[] tint;
                double amount;
                if (luminance < split)
                {
                    tint = shadow;
                    amount = shadowAmount * (split - luminance) / split;
                }
                else
                {
                    tint = highlight;
                    amount = highlightAmount * (luminance - split) / (1.0 - split);
                }
                pixel[r] = Tint(pixel[r], tint[0], amount);
                pixel[1] = Tint(pixel[1], tint[1], amount);
                pixel[b] = Tint(pixel[b], tint[2], amount);
            };
        }

        private static byte Tint(byte value, double tint, double amount)
        {
            return (byte)Math.Min(255.0, Math.Max(0.0, Math.Round(value + (tint - 0.5) * 255.0 * amount)));
        }

        /// <summary>
        /// The fully saturated colour of a hue in degrees, as red, green, blue in 0..1.
        /// </summary>
        private static double[] HueToRgb(int hue)
        {
            double h = ((hue % 360) + 360) % 360 / 60.0;
            double x = 1.0 - Math.Abs(h % 2.0 - 1.0);
            switch ((int)h)
            {
                case 0: return new[] { 1.0, x, 0.0 };
                case 1: return new[] { x, 1.0, 0.0 };
                case 2: return new[] { 0.0, 1.0, x };
                case 3: return new[] { 0.0, x, 1.0 };
                case 4: return new[] { x, 0.0, 1.0 };
                default: return new[] { 1.0, 0.0, x };
            }
        }
    }
}
