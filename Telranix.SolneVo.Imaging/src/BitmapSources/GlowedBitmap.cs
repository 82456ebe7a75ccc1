/*
 * Serves a source bitmap's pixels. With a nonzero sigma, 64-bit-per-pixel formats go to
 * CopyPixels16Bits, and all other cases pass to the chained source. The constructor and CopyCore
 * store sigma and glow, then call CreateGlow to build a float Gaussian kernel once into _kernel.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

using Telranix.SolneVo.Imaging.Filters;
using Telranix.SolneVo.Imaging.Memory;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public partial class GlowedBitmap : ChainedBitmap
{
    double _sigma;
    double _glow;
    float[] _kernel;


    protected GlowedBitmap()
        : base()
    {
    }

    public GlowedBitmap(BitmapSource source, double sigma, double glow)
        : base(source)
    {
        _sigma = sigma;
        _glow = glow;

        CreateGlow();
    }

    void CreateGlow()
    {
        if( _kernel == null)
        {
            var gamma = new Gaussian(_sigma);
            // The radius is three sigma rounded up, at least 1, which gives an odd length: sigma
            // 1.5 yields radius 5 and 11 taps.
            var size = Math.Max(Math.Ceiling(_sigma * 3), 1.0);
            _kernel = gamma.KernelFloat((int)(1 + (size * 2)), false);
        }
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        if (_sigma.IsZero())
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            return;
        }

        if (Format.BitsPerPixel == 32)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            return;
        }

        if (Format.BitsPerPixel == 64)
        {
            CopyPixels16Bits(sourceRect, buffer, stride);
            return;
        }

        if (Format.BitsPerPixel == 128)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            return;
        }
    }

    public new GlowedBitmap Clone()
    {
        return (GlowedBitmap)base.Clone();
    }

    public new GlowedBitmap CloneCurrentValue()
    {
        return (GlowedBitmap)base.CloneCurrentValue();
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        // Base state is copied before these fields, so CreateGlow then sees the copied sigma.
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

        var otherBitmap = (GlowedBitmap)sourceBitmap;
        _sigma = otherBitmap._sigma;
        _glow = otherBitmap._glow;

        CreateGlow();
    }
}
