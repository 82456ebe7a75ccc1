using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;

/// <summary>
/// Gray8 trimap built from a soft mask, with outputs 0, 128 and 255.
/// </summary>
public class AlphaToTrimapBitmap : CancellableChainedBitmap
{
    private byte _lowThreshold;

    private byte _highThreshold;

    private int _bandSize;

    private byte _notSkyReplacement;

    private byte _foregroundValue;

    private byte _unknownValue;

    public AlphaToTrimapBitmap(BitmapSource mask, byte lowThreshold, byte highThreshold, CancellationToken token = default(CancellationToken))
        : base(mask, token)
    {
        _lowThreshold = lowThreshold;
        _highThreshold = highThreshold;
        _bandSize = 0;
        _notSkyReplacement = 0;
        _foregroundValue = 255;
        _unknownValue = 128;
    }

    /// <summary>
    /// Band mode: both thresholds are 128 and bandSize sets the width of the unknown region.
    /// </summary>
    public AlphaToTrimapBitmap(BitmapSource mask, int bandSize, CancellationToken token = default(CancellationToken))
        : base(mask, token)
    {
        _lowThreshold = 128;
        _highThreshold = 128;
        _bandSize = bandSize;
        _notSkyReplacement = 0;
        _foregroundValue = 255;
        _unknownValue = 128;
    }

    public override PixelFormat Format => PixelFormats.Gray8;

    /// <summary>
    /// Returns a size x size disk of 255 inside and 0 outside, testing each pixel's centre; size 0
    /// gives an empty array.
    /// </summary>
    public static byte[,] CreateCircularMask(int size)
    {
        byte[,] mask = new byte[size, size];
        double radius = (double)size * 0.5;
        // Centre offset: coordinates run from 0.5 - size/2 in unit steps, so the disk is symmetric
        // for odd and even sizes.
        double dx = 0.5 - radius;
        double dy = 0.5 - radius;
        double radiusSquared = radius * radius;
        for (int i = 0; i < size; i++)
        {
            dx = 0.5 - radius;
            double dySquared = dy * dy;
            for (int j = 0; j < size; j++)
            {
                double distanceSquared = dx * dx + dySquared;
                mask[i, j] = (byte)((distanceSquared <= radiusSquared) ? 255u : 0u);
                dx += 1.0;
            }
            dy += 1.0;
        }
        return mask;
    }

    /// <summary>
    /// Below the low threshold a pixel gets the sky label 0, at or above the high one the
    /// foreground label 255, in between the unknown label 128; in band mode a band of _bandSize
    /// around the edge is then set to unknown. Without this the trimap was the soft mask itself.
    /// </summary>
    protected unsafe override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        _token.ThrowIfCancellationRequested();
        // Read with a border of twice the band so the morphology at the tile edge sees real
        // neighbours.
        using (var sourceMask = IppImage.Create(Source, sourceRect, (Int32Thickness)(_bandSize * 2), IppFormat.Format8u_C1, IppChannelOrder.IppC))
        {
            for (int j = 0; j < sourceRect.Height; j++)
            {
                var sourcePtr = (byte*)sourceMask[j];
                var targetPtr = (byte*)(buffer + j * stride);
                for (int i = 0; i < sourceRect.Width; i++)
                {
                    targetPtr[i] = sourcePtr[i] < _lowThreshold ? _notSkyReplacement : sourcePtr[i] >= _highThreshold ? _foregroundValue : _unknownValue;
                }
            }
            if (_bandSize > 0)
            {
                using (var binary = sourceMask.Clone())
                using (var gradient = sourceMask.Clone())
                {
                    // The morphological gradient of the binarised mask is nonzero only in a band
                    // straddling the edge.
                    IPP.CompareC_8u_C1R(sourceMask, sourceMask.Stride, _highThreshold, binary, binary.Stride, sourceMask.BoundsWithBorder, IppCmpOp.GreaterEq);
                    IPP.MorphGradient_8u_C1R(binary, binary.Stride, gradient, gradient.Stride, gradient.BoundsWithBorder, CreateCircularMask(_bandSize), new Int32Size(_bandSize, _bandSize), IppiBorderType.Replicate, 0);
                    IPP.Set_8u_C1MR(_unknownValue, buffer, stride, sourceRect.OffsetTo(0, 0), gradient, gradient.Stride);
                }
            }
        }
    }
}
