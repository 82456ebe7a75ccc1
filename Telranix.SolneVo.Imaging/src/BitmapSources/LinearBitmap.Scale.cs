/*
 * Converts a rectangle of a differently formatted source into the output format with native SSE
 * routines. The source rectangle is first read into a 64-byte-aligned scratch buffer whose rows
 * are padded to 64 bytes. The gamma table is then pinned, and a routine is chosen first by output
 * format and then by source format. Each routine gets the scratch rows, the caller's buffer and
 * stride, the size, the gamma table with its length, and the colour matrix.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public partial class LinearBitmap
{
    /// <summary>
    /// Source and output formats differ: the source pixels are read into a scratch buffer and
    /// the SSE routine for the format pair linearises them with the gamma table and applies the
    /// colour matrix into the caller's buffer. A pair without a routine throws.
    /// </summary>
    unsafe void Scale(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        PixelFormat sourceFormat = Source.Format;
        // Bytes per source row, rounded up, then padded to a multiple of 64. For example, 10 Bgr24
        // pixels are 240 bits, which is 30 bytes, and that pads to 64.
        int sourceStride = (sourceRect.Width * sourceFormat.BitsPerPixel + 7) / 8;
        sourceStride = (sourceStride + 63) & ~63;
        XMMatrix3x3F matrix = new(_colorTransform);
        Int32Size size = new(sourceRect.Width, sourceRect.Height);
        float[] gamma = (float[])_gammaToLinear;
        // A one-entry table passes 1; longer tables pass one less than their length, e.g. 4097
        // entries pass 4096.
        int gammaLength = gamma.Length == 1 ? 1 : gamma.Length - 1;

        // The scratch buffer is released when the method returns, after the routine has written
        // the caller's buffer.
        using var scratch = new Memory.HGlobal(sourceStride * sourceRect.Height, alignment: 64);
        nint src = scratch.DangerousGetHandle();
        Source.CopyPixels(sourceRect, src, scratch.ByteLength, sourceStride);

        // Pins the managed gamma array so the routines can read it through a raw pointer.
        fixed (float* gp = gamma)
        {
            if (Format == PixelFormats.Rgba128Float)
            {
                if (sourceFormat == PixelFormats.Rgba64)
                    SSE.ImageToLinearRGB_Rgba64_Rgba128F_SSE2_X2(src, sourceStride, buffer, stride, ref size, gp, gammaLength, ref matrix);
                else if (sourceFormat == PixelFormats.Rgb48)
                    SSE.ImageToLinearRGB_Rgb48_Rgba128F_SSE2_X4(src, sourceStride, buffer, stride, ref size, gp, gammaLength, ref matrix);
                else if (sourceFormat == PixelFormats.Bgr24)
                    SSE.ImageToLinearRGB_Bgr24_Rgba128F_SSE2_X4(src, sourceStride, buffer, stride, ref size, gp, gammaLength, ref matrix);
                else if (sourceFormat == PixelFormats.Bgr32)
                    SSE.ImageToLinearRGB_Bgr32_Rgba128F_SSE2_X4(src, sourceStride, buffer, stride, ref size, gp, gammaLength, ref matrix);
                else if (sourceFormat == PixelFormats.Bgra32)
                    SSE.ImageToLinearRGB_Bgra32_Rgba128F_SSE2_X4(src, sourceStride, buffer, stride, ref size, gp, gammaLength, ref matrix);
                else if (sourceFormat == PixelFormats.Rgb24)
                    SSE.ImageToLinearRGB_Rgb24_Rgba128F_SSE2_X4(src, sourceStride, buffer, stride, ref size, gp, gammaLength, ref matrix);
                else if (sourceFormat == PixelFormats.Gray8)
                    SSE.ImageToLinearRGB_Gray8_Rgba128F_SSE2_X16(src, sourceStride, buffer, stride, ref size, gp, gammaLength, ref matrix);
                else
                    throw new NotSupportedException($"{sourceFormat} to {Format}");
            }
            else if (Format == PixelFormats.Prgba128Float)
            {
                // Premultiplied float output has routines only for the two 32-bit BGRA sources.
                if (sourceFormat == PixelFormats.Bgra32)
                    SSE.ImageToLinearRGB_Bgra32_Prgba128F_SSE2_X4(src, sourceStride, buffer, stride, ref size, gp, gammaLength, ref matrix);
                else if (sourceFormat == PixelFormats.Pbgra32)
                    SSE.ImageToLinearRGB_Pbgra32_Prgba128F_SSE2_X4(src, sourceStride, buffer, stride, ref size, gp, gammaLength, ref matrix);
                else
                    throw new NotSupportedException($"{sourceFormat} to {Format}");
            }
            else if (Format == PixelFormats.Rgba64)
            {
                // 64-bit output has routines only for three-channel sources.
                if (sourceFormat == PixelFormats.Rgb48)
                    SSE.ImageToLinearRGB_Rgb48_Rgba64_SSE2_X4(src, sourceStride, buffer, stride, ref size, gp, gammaLength, ref matrix);
                else if (sourceFormat == PixelFormats.Bgr24)
                    SSE.ImageToLinearRGB_Bgr24_Rgba64_SSE2_X4(src, sourceStride, buffer, stride, ref size, gp, gammaLength, ref matrix);
                else if (sourceFormat == PixelFormats.Rgb24)
                    SSE.ImageToLinearRGB_Rgb24_Rgba64_SSE2_X4(src, sourceStride, buffer, stride, ref size, gp, gammaLength, ref matrix);
                else
                    throw new NotSupportedException($"{sourceFormat} to {Format}");
            }
            else
            {
                // Any other output format has no routines, whatever the source format.
                throw new NotSupportedException($"{sourceFormat} to {Format}");
            }
        }
    }
}
