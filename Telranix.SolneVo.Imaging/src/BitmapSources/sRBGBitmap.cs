/*
 * Converts 128-bit float RGB or RGBA pixels from the upstream stage into 8-bit Bgr32 or Bgra32,
 * keeping alpha only when the source has it. The work is handed to Convert_888, which has a shared
 * 1024-entry byte table for gamma encoding. Each instance also has a 64-byte-aligned scratch
 * buffer sized by the source's BufferStride.
 */
using Telranix.SolneVo.Imaging.Memory;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public partial class sRBGBitmap : ChainedBitmap
{
    HGlobal _bufferIn;
    /// <summary>
    /// Entry i holds the encoded byte for linear value i / 1023, so the table covers inputs from 0
    /// through 1.
    /// </summary>
    static readonly byte[] LinearToGamma = new byte[1024];

    protected sRBGBitmap()
    {
    }

    static sRBGBitmap()
    {
        for (int i = 0; i < LinearToGamma.Length; i++)
        {
            LinearToGamma[i] = Helpers.ColorHelper.ScRgbTosRgb(i/(float)(LinearToGamma.Length - 1));
        }
    }

    public sRBGBitmap(BitmapSource source) : base(source)
    {
        _bufferIn = new HGlobal(source.BufferStride(), alignment: 64);
        // Only Rgba128Float and Rgb128Float sources are accepted; the scratch buffer is allocated
        // before this check.
        if (source.Format != PixelFormats.Rgba128Float && source.Format != PixelFormats.Rgb128Float)
        {
            throw new NotSupportedException();
        }
    }

    public override PixelFormat Format => this.Source.Format.HasAlpha() ? PixelFormats.Bgra32 : PixelFormats.Bgr32;
    

    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        Convert_888(sourceRect, buffer, bufferSize, stride);
    }

    public new sRBGBitmap Clone()
    {
        return (sRBGBitmap)base.Clone();
    }

    public new sRBGBitmap CloneCurrentValue()
    {
        return (sRBGBitmap)base.CloneCurrentValue();
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        sRBGBitmap sourceTypedBitmap = (sRBGBitmap)sourceBitmap;
        // A clone gets its own buffer of the same byte length rather than sharing the source's
        // native memory.
        this._bufferIn = new HGlobal(sourceTypedBitmap._bufferIn.ByteLength, alignment: 64);
    }
}
