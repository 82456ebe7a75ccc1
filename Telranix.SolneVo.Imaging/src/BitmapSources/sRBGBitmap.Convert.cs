using System;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public partial class sRBGBitmap
{
    /// <summary>
    /// Reads the source a row at a time into _bufferIn and encodes each linear channel through
    /// LinearToGamma into 8-bit BGR(A). Alpha is scaled to 8 bits as it is; without source alpha
    /// the fourth byte is 255.
    /// </summary>
    unsafe void Convert_888(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        bool hasAlpha = this.Source.Format.HasAlpha();
        int last = LinearToGamma.Length - 1;
        int rowBytes = sourceRect.Width * 16;
        IntPtr row = _bufferIn.DangerousGetHandle();

        for (int y = 0; y < sourceRect.Height; y++)
        {
            Source.CopyPixels(new Int32Rect(sourceRect.X, sourceRect.Y + y, sourceRect.Width, 1), row, _bufferIn.ByteLength, rowBytes);
            float* src = (float*)row;
            byte* dst = (byte*)(buffer + y * stride);
            for (int x = 0; x < sourceRect.Width; x++)
            {
                dst[0] = LinearToGamma[(int)(Math.Clamp(src[2], 0f, 1f) * last + 0.5f)];
                dst[1] = LinearToGamma[(int)(Math.Clamp(src[1], 0f, 1f) * last + 0.5f)];
                dst[2] = LinearToGamma[(int)(Math.Clamp(src[0], 0f, 1f) * last + 0.5f)];
                dst[3] = hasAlpha ? (byte)(Math.Clamp(src[3], 0f, 1f) * 255f + 0.5f) : (byte)255;
                src += 4;
                dst += 4;
            }
        }
    }
}
