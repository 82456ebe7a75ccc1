/*
 * Decodes gamma-encoded pixels into linear colour as a stage in a bitmap chain, using a lookup
 * table and a 3x3 colour matrix supplied at construction. When the upstream format already equals
 * the reported output format, pixels are copied from the source and then converted in place by a
 * vectorised routine. Otherwise the request goes to Scale. Clones share the same table array and
 * take the same matrix and format.
 */
using System;
using System.Buffers;
using System.Drawing;
using System.Runtime;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static System.Math;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Imaging.Helpers;
using Size = System.Windows.Size;

namespace Telranix.SolneVo.Imaging.BitmapSources;

/// <remarks>
/// Implement gamma decoding in a bitmap source.
/// </remarks>
public partial class LinearBitmap : ChainedBitmap
{
    Array _gammaToLinear;
    ColorMatrix _colorTransform;
    PixelFormat _formatRgba128Float;

    protected LinearBitmap()
    {
    }
    
    public LinearBitmap(BitmapSource source, Array gammaToLinear, ColorMatrix colorTransform, PixelFormat destinationFormat) : base(source)
    {
        _formatRgba128Float = destinationFormat;
        _gammaToLinear = gammaToLinear;
        _colorTransform = colorTransform;
    }

    public override PixelFormat Format => _formatRgba128Float;
    public CodePath CodePath { get; set; }

    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        if (base.Format != this.Format)
        {
            Scale(sourceRect, buffer, bufferSize, stride);
        }
        else
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            XMMatrix3x3F matrix = new(_colorTransform);
            Int32Size size = new(sourceRect.Width, sourceRect.Height);

            // The table must actually be a float array, or this cast throws InvalidCastException.
            float[] gamma = (float[])_gammaToLinear;

            unsafe
            {
                fixed (float* gp = gamma)
                {
                    // Source and destination are the same buffer, so the conversion happens in
                    // place. The size argument is the highest table index, for example 4096 for
                    // 4097 entries; a one-entry table passes 1 rather than 0.
                    SSE.ImageToLinearRGB_Rgba64_SSE2_X2(buffer, stride, buffer, stride, ref size, gp, gamma.Length == 1 ? 1 : gamma.Length - 1, ref matrix);
                }
            }
        }
    }

    public new LinearBitmap Clone()
    {
        return (LinearBitmap)base.Clone();
    }

    public new LinearBitmap CloneCurrentValue()
    {
        return (LinearBitmap)base.CloneCurrentValue();
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        // The base state and the table, matrix and format of the source are copied.
        LinearBitmap sourceTypedBitmap = (LinearBitmap)sourceBitmap;
        _gammaToLinear = sourceTypedBitmap._gammaToLinear;
        _colorTransform = sourceTypedBitmap._colorTransform;
        _formatRgba128Float = sourceTypedBitmap._formatRgba128Float;
        CodePath = sourceTypedBitmap.CodePath;
    }
}
