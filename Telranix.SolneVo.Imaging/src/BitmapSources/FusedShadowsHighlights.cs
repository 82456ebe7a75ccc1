/*
 * Holds two bitmap wrappers built around exposure fusion. FusedShadowsHighlightsBitmap crops the
 * requested region, runs ExposureFusion.Enfuse on it with fixed arguments, and copies the three
 * color channels of the result into the caller's four-channel float buffer. It also reports shadow
 * and highlight masks as local adjustments. EnfuseInAlphaBitmap only chooses an output pixel
 * format from the source's channel size.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Primitives;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class FusedShadowsHighlightsBitmap : MaskedBitmapEx
{
    private float _shadows;
    private float _highlight;

    public FusedShadowsHighlightsBitmap(BitmapSource source, double shadows, double highlight) : base(source)
    {
        _shadows = (float)shadows;
        _highlight = (float)highlight;
    }

    protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        CroppedBitmap crop = new CroppedBitmap(Source, sourceRect);
        IppImage src = ExposureFusion.Enfuse(crop, -1.0, 1.0, 3, 10.0, 0.2, false, false);
        Int32Rect roi = sourceRect.OffsetTo(0, 0);
        // The ROI starts at 0,0 because both the fused image and the buffer begin at the corner of
        // sourceRect. The C3AC4 copy writes the color channels and leaves the buffer's alpha as it
        // was.
        IPP.Copy_32f_C3AC4R(src, src.Stride, buffer, stride, roi);
        src.Dispose();
    }

    public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
    {
        var result = new List<LocalAdjustment>();

        // Comparing the nullable result with false adds nothing when MaskHelper is null.
        if (MaskHelper?.IsIdentity(sourceRect, MaskSemantic.Shadows) == false)
        {
            result.Add(new LocalAdjustment { Region = sourceRect, Semantics = MaskSemantic.Shadows });
        }

        if (MaskHelper?.IsIdentity(sourceRect, MaskSemantic.Highlights) == false)
        {
            result.Add(new LocalAdjustment { Region = sourceRect, Semantics = MaskSemantic.Highlights });
        }

        return result;
    }
}

public class EnfuseInAlphaBitmap : ChainedBitmap
{
    private PixelFormat _destinationFormat;
    private double _minExposure;
    private double _maxExposure;
    private int _exposureCount;

    public EnfuseInAlphaBitmap(BitmapSource source, double minExposure, double maxExposure, int exposureCount) : base(source)
    {
        _minExposure = minExposure;
        _maxExposure = maxExposure;
        _exposureCount = exposureCount;

        // Channel sizes other than 1, 2 or 4 bytes match no case and leave the default
        // PixelFormat.
        switch (source.Format.BytesPerChannel())
        {
            case 1:
                _destinationFormat = PixelFormats.Bgra32;
                break;

            case 2:
                _destinationFormat = PixelFormats.Rgba64;
                break;

            case 4:
                _destinationFormat = PixelFormats.Rgba128Float;
                break;
        }
    }

    public override PixelFormat Format => _destinationFormat;
}
