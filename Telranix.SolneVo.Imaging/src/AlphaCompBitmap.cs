/*
 * Composites a second bitmap over a chained source with IPP AlphaComp and serves the result
 * through CopyPixelsCore. The constructor picks a four-channel working format with the source's
 * bytes per channel, because the AC4 routines work on four-channel pixels. For four-channel output
 * the source goes straight into the caller's buffer and is composited there. For one- or
 * three-channel output it goes through a four-channel scratch image whose channels are then copied
 * out. The second bitmap is read over the same rectangle as the requested source area.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging;

public class AlphaCompBitmap : ChainedBitmap
{
    protected BitmapSource _watermark;
    /// <summary>
    /// Alpha operation passed to every AlphaComp call; the public constructor defaults it to
    /// ippAlphaPlus.
    /// </summary>
    protected IppiAlphaType _alphaType;

    // determine internal format based on source
    // required when operating on lowest precision channels
    protected PixelFormat _format;

    protected AlphaCompBitmap()
    {
    }

    public AlphaCompBitmap(BitmapSource a, BitmapSource b, IppiAlphaType alphaType = IppiAlphaType.ippAlphaPlus)
        : base(a)
    {
        _watermark = b;
        _alphaType = alphaType;
        _format = a.Format;
        // Example: a three-channel, one-byte source is worked on as Bgra32, and a four-channel
        // source keeps its own format; any other channel depth also leaves the source format.
        if (a.ChannelCount() != 4)
        {
            switch (a.Format.BytesPerChannel())
            {
                case 1:
                    _format = PixelFormats.Bgra32;
                    break;
                case 2:
                    _format = PixelFormats.Rgba64;
                    break;
                case 4:
                    _format = PixelFormats.Rgba128Float;
                    break;
            }
        }
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        var channelCount = Format.ChannelCount();
        var depth = Format.BytesPerChannel();
        // The buffer and the scratch image both start at the requested rectangle's origin, so the
        // region of interest is the same size moved to 0,0.
        var roiRect = sourceRect.OffsetTo(0, 0);

        if (channelCount == 4)
        {
            // Converting to _format gives the buffer the layout the AC4 routine and the second
            // bitmap's image use.
            if (Source.Format != _format)
            {
                Source.ConvertPixels(sourceRect, buffer, bufferSize, stride, _format.GetIppFormat(), _format.IsRGB());
            }
            else
            {
                Source.CopyPixels(sourceRect, buffer, bufferSize, stride);
            }

            // The second bitmap is converted to the working format over sourceRect, then
            // composited in place into the buffer, which ends up holding the result.
            using var alpha = new IppImage(_watermark, sourceRect, 0, _format.GetIppFormat(), _format.IsRGB());
            switch (depth)
            {
                case 1:
                    IPP.AlphaComp_8u_AC4IR(alpha, alpha.Stride, buffer, stride, roiRect, _alphaType);
                    break;
                case 2:
                    IPP.AlphaComp_16u_AC4IR(alpha, alpha.Stride, buffer, stride, roiRect, _alphaType);
                    break;
                case 4:
                    IPP.AlphaComp_32f_AC4IR(alpha, alpha.Stride, buffer, stride, roiRect, _alphaType);
                    break;
            }
        }
        else
        {
            // Four-channel scratch copy of the source area; after compositing, C4C1 keeps the
            // first channel and AC4C3 keeps the three colour channels, dropping alpha.
            using var srcImage = IppImage.Create(Source, sourceRect, 0, _format.GetIppFormat(), _format.IsRGB() ? IppChannelOrder.Rgb : IppChannelOrder.Bgr);
            using var alpha = new IppImage(_watermark, sourceRect, 0, _format.GetIppFormat(), _format.IsRGB());
            switch (depth)
            {
                case 1:
                    IPP.AlphaComp_8u_AC4IR(alpha, alpha.Stride, srcImage, srcImage.Stride, roiRect, _alphaType);
                    switch (channelCount)
                    {
                        case 1:
                            IPP.Copy_8u_C4C1R(srcImage, srcImage.Stride, buffer, stride, roiRect);
                            break;
                        case 3:
                            IPP.Copy_8u_AC4C3R(srcImage, srcImage.Stride, buffer, stride, roiRect);
                            break;
                    }

                    break;
                case 2:
                    IPP.AlphaComp_16u_AC4IR(alpha, alpha.Stride, srcImage, srcImage.Stride, roiRect, _alphaType);
                    switch (channelCount)
                    {
                        case 1:
                            IPP.Copy_16u_C4C1R(srcImage, srcImage.Stride, buffer, stride, roiRect);
                            break;
                        case 3:
                            IPP.Copy_16u_AC4C3R(srcImage, srcImage.Stride, buffer, stride, roiRect);
                            break;
                    }

                    break;
                case 4:
                    IPP.AlphaComp_32f_AC4IR(alpha, alpha.Stride, srcImage, srcImage.Stride, roiRect, _alphaType);
                    switch (channelCount)
                    {
                            case 1:
                            IPP.Copy_32f_C4C1R(srcImage, srcImage.Stride, buffer, stride, roiRect);
                            break;
                            case 3:
                            IPP.Copy_32f_AC4C3R(srcImage, srcImage.Stride, buffer, stride, roiRect);
                            break;
                    }

                    break;
            }
        }
    }
}
