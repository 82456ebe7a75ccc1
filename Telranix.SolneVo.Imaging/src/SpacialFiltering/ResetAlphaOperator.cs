/*
 * Forces the fourth byte of each pixel in the region to 255 by handing SetOpaque to
 * OperatorBase.FilterPixels with the region and mask; a missing mask is passed as a zero pointer
 * and stride.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.Imaging.Interop;

namespace Telranix.SolneVo.Imaging.SpacialFiltering;

/// <summary>
/// Sets all alpha values to full opaque.
/// </summary>
public class ResetAlphaOperator : OperatorBase
{
    /// <summary>
    /// A source without alpha is left as it is.
    /// </summary>
    public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, LocalAdjustmentsMask binaryMask)
    {
        if (sourceData.Format.HasAlpha())
        {
            FilterPixels(sourceData, regionOfInterest, binaryMask?.Buffer ?? IntPtr.Zero, binaryMask?.Stride ?? 0, SetOpaque);
        }
    }

    public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, AdjustmentsMask binaryMask)
    {
        if (sourceData.Format.HasAlpha())
        {
            FilterPixels(sourceData, regionOfInterest, binaryMask?.Buffer ?? IntPtr.Zero, binaryMask?.BufferStride ?? 0, SetOpaque);
        }
    }

    /// <summary>
    /// Writes byte 3 unconditionally, so both callers check HasAlpha first to keep it off formats
    /// without that byte.
    /// </summary>
    private static unsafe void SetOpaque(byte* pixel)
    {
        pixel[3] = byte.MaxValue;
    }
}
