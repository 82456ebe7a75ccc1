using System;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.Imaging.Interop;

namespace Telranix.SolneVo.Imaging.SpacialFiltering;

/// <summary>
/// cut region with mask
/// </summary>
public class CutOperator : OperatorBase
{
    /// <summary>
    /// Cut pixels become fully transparent (all bytes 0); without alpha they become black. The
    /// mask weight blends between the original and the cut pixel.
    /// </summary>
    public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, LocalAdjustmentsMask binaryMask)
    {
        FilterPixels(sourceData, regionOfInterest, binaryMask?.Buffer ?? IntPtr.Zero, binaryMask?.Stride ?? 0, Cut(sourceData));
    }

    public override unsafe void FilterInPlace(SourceData sourceData, Int32Rect? regionOfInterest, AdjustmentsMask binaryMask)
    {
        FilterPixels(sourceData, regionOfInterest, binaryMask?.Buffer ?? IntPtr.Zero, binaryMask?.BufferStride ?? 0, Cut(sourceData));
    }

    private static unsafe PixelFilter Cut(SourceData sourceData)
    {
        bool hasAlpha = sourceData.Format.HasAlpha();
        return pixel =>
        {
            pixel[0] = 0;
            pixel[1] = 0;
            pixel[2] = 0;
            if (hasAlpha)
            {
                pixel[3] = 0;
            }
        };
    }
}
