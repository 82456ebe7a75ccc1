/*
 * Scales pixel values by a power of two for exposure, optionally moving between gamma-encoded and
 * linear values around the multiply. CopyPixelsCore lets the base class fill the caller's buffer
 * and then edits it in place: it decodes to linear if the source is gamma-encoded, multiplies, and
 * re-encodes if the destination should be gamma-encoded. The static helpers pick the IPP gamma
 * routine by channel layout and bytes per channel, and Multiply handles integer formats through a
 * float scratch image.
 */
using System.Windows.Media;
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Primitives;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class SimpleExposureBitmap : ChainedBitmap
{
    private float _exposure;
    private bool _sourceIsLinear;
    private bool _destinationIsLinear;

    public SimpleExposureBitmap(BitmapSource source, double exposure, bool sourceIsLinear = false, bool destinationIsLinear = false) : base(source)
    {
        _exposure = (float)exposure;
        _sourceIsLinear = sourceIsLinear;
        _destinationIsLinear = destinationIsLinear;

        // Single-channel formats are rejected at construction, so they never reach CopyPixelsCore.
        if (Format.ChannelCount() == 1)
        {
            throw new NotImplementedException();
        }
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

        Int32Rect roi = sourceRect.OffsetTo(0, 0);

        // Nothing to do when neither the exposure nor the gamma changes
        if (_sourceIsLinear == _destinationIsLinear && _exposure.IsZero())
        {
            return;
        }

        int channelCount = Format.ChannelCount();
        int bytesPerChannel = Format.BytesPerChannel();
        // Exposure is in stops: 1 gives a factor of 2, -1 gives 0.5, and 0 gives 1, which still
        // runs when only the gamma settings differ.
        float factor = (float)Math.Pow(2.0, _exposure);

        // Channel counts other than 3 and 4 fall through, leaving the buffer as the base class
        // filled it.
        switch (channelCount)
        {
            case 3:
                if (!_sourceIsLinear)
                {
                    ToLinearRgb(buffer, stride, roi, bytesPerChannel);
                }

                Multiply(buffer, stride, roi, factor, IppFormat.ippFormat_32f_C3, bytesPerChannel);

                if (!_destinationIsLinear)
                {
                    ToGammaRgb(buffer, stride, roi, bytesPerChannel);
                }
                break;

            // The four-channel path uses the AC4 gamma routines, so only the first three channels
            // are converted.
            case 4:
                if (!_sourceIsLinear)
                {
                    ToLinearRgba(buffer, stride, roi, bytesPerChannel);
                }

                Multiply(buffer, stride, roi, factor, IppFormat.ippFormat_32f_AC4, bytesPerChannel);

                if (!_destinationIsLinear)
                {
                    ToGammaRgba(buffer, stride, roi, bytesPerChannel);
                }
                break;
        }
    }

    /// <summary>
    /// Float pixels are multiplied in place. 8-bit and 16-bit pixels are multiplied in a float copy
    /// of the region and written back, values past white clipping to white. The AC4 float format
    /// leaves alpha unchanged.
    /// </summary>
    private void Multiply(nint buffer, int stride, Int32Rect roi, float factor, IppFormat floatFormat, int bytesPerChannel)
    {
        if (bytesPerChannel == 4)
        {
            using IppImage pixels = new IppImage(roi.Width, roi.Height, floatFormat, buffer, stride);
            pixels.Multiply(factor);
            return;
        }

        // The scratch image covers only the region, and the integer format comes from the bitmap's
        // own Format rather than from an argument.
        IppFormat format = IPP.GetIppFormat(Format);
        using IppImage image = new IppImage(roi.Width, roi.Height, floatFormat);
        IPP.Convert(buffer, stride, format, image, image.Stride, floatFormat, roi);
        image.Multiply(factor);
        IPP.Convert(image, image.Stride, floatFormat, buffer, stride, format, roi);
    }

    /// <summary>
    /// Float data is decoded with a 0 to 1 range. Two-byte channels use the 16-bit routine, and
    /// every other size, including 1, falls to the 8-bit one; the other three helpers follow the
    /// same pattern.
    /// </summary>
    private static void ToLinearRgb(nint buffer, int stride, Int32Rect roi, int bytesPerChannel)
    {
        switch (bytesPerChannel)
        {
            case 4:
                IPP.GammaInv_32f_C3IR(buffer, stride, roi, 0f, 1f);
                break;
            case 2:
                IPP.GammaInv_16u_C3IR(buffer, stride, roi);
                break;
            default:
                IPP.GammaInv_8u_C3IR(buffer, stride, roi);
                break;
        }
    }

    /// <summary>
    /// Re-encodes linear values with the forward gamma. It runs after the multiply, so the scaling
    /// is done on linear values.
    /// </summary>
    private static void ToGammaRgb(nint buffer, int stride, Int32Rect roi, int bytesPerChannel)
    {
        switch (bytesPerChannel)
        {
            case 4:
                IPP.GammaFwd_32f_C3IR(buffer, stride, roi, 0f, 1f);
                break;
            case 2:
                IPP.GammaFwd_16u_C3IR(buffer, stride, roi);
                break;
            default:
                IPP.GammaFwd_8u_C3IR(buffer, stride, roi);
                break;
        }
    }

    private static void ToLinearRgba(nint buffer, int stride, Int32Rect roi, int bytesPerChannel)
    {
        switch (bytesPerChannel)
        {
            case 4:
                IPP.GammaInv_32f_AC4IR(buffer, stride, roi, 0f, 1f);
                break;
            case 2:
                IPP.GammaInv_16u_AC4IR(buffer, stride, roi);
                break;
            default:
                IPP.GammaInv_8u_AC4IR(buffer, stride, roi);
                break;
        }
    }

    private static void ToGammaRgba(nint buffer, int stride, Int32Rect roi, int bytesPerChannel)
    {
        switch (bytesPerChannel)
        {
            case 4:
                IPP.GammaFwd_32f_AC4IR(buffer, stride, roi, 0f, 1f);
                break;
            case 2:
                IPP.GammaFwd_16u_AC4IR(buffer, stride, roi);
                break;
            default:
                IPP.GammaFwd_8u_AC4IR(buffer, stride, roi);
                break;
        }
    }
}
