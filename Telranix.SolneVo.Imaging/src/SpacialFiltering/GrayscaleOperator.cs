using System;
using System.Windows;
using Telranix.SolneVo.Imaging.Interop;

namespace Telranix.SolneVo.Imaging.SpacialFiltering
{
    /// <summary>
    /// Converts a source to its grayscale.
    /// </summary>
    public class GrayscaleOperator : OperatorBase
    {
        /// <summary>
        /// Each colour channel takes the pixel's luminance, with the weights SaturationOperator
        /// uses; alpha is left untouched.
        /// </summary>
        public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, LocalAdjustmentsMask binaryMask)
        {
            FilterPixels(sourceData, regionOfInterest, binaryMask?.Buffer ?? IntPtr.Zero, binaryMask?.Stride ?? 0, ToGray);
        }

        public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, AdjustmentsMask binaryMask)
        {
            FilterPixels(sourceData, regionOfInterest, binaryMask?.Buffer ?? IntPtr.Zero, binaryMask?.BufferStride ?? 0, ToGray);
        }

        private static unsafe void ToGray(byte* pixel)
        {
            byte luminance = (byte)(pixel[0] * 0.11 + pixel[1] * 0.59 + pixel[2] * 0.3);
            pixel[0] = luminance;
            pixel[1] = luminance;
            pixel[2] = luminance;
        }
    }
}
