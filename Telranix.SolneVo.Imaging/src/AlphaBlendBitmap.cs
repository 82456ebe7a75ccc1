using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging;

/// <summary>
/// Adds an opacity setting on top of the alpha composite.
/// </summary>
public class AlphaBlendBitmap : AlphaCompBitmap
{
    /// <summary>
    /// True when the source carries no alpha of its own, so the composite's alpha is kept; when
    /// false the source alpha is put back after compositing.
    /// </summary>
    private bool _flag;

    private readonly object _tileLock = new object();

    private bool _watermarkPrepared;

    /// <summary>
    /// 1.0 means full opacity.
    /// </summary>
    public double Opacity { get; set; } = 1.0;

    protected AlphaBlendBitmap()
    {
    }

    /// <summary>
    /// Lays the watermark over the source, repeated from the top-left corner until it covers the
    /// whole image. premultiplied says the watermark's colours are premultiplied by its alpha.
    /// </summary>
    public AlphaBlendBitmap(BitmapSource source, BitmapSource watermark, bool premultiplied, bool opaque)
        : base(source, watermark, premultiplied ? IppiAlphaType.ippAlphaOverPremul : IppiAlphaType.ippAlphaOver)
    {
        _flag = opaque;
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
    {
        EnsureWatermarkCoversSource();
        base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

        if (!_flag && Format.ChannelCount() == 4)
        {
            RestoreSourceAlpha(sourceRect, buffer, stride);
        }
    }

    /// <summary>
    /// Replaces the watermark, on the first read, by a copy of the source's size filled with repeats of it;
    /// Opacity scales the alpha of 8-bit watermarks (and their colours when premultiplied).
    /// </summary>
    private unsafe void EnsureWatermarkCoversSource()
    {
        if (_watermarkPrepared)
            return;

        lock (_tileLock)
        {
            if (_watermarkPrepared)
                return;
            if (_watermark.PixelWidth == PixelWidth && _watermark.PixelHeight == PixelHeight && Opacity == 1.0)
            {
                _watermarkPrepared = true;
                return;
            }

            var tile = _watermark;
            var tiled = new IppMemoryBitmap(PixelWidth, PixelHeight, tile.Format);
            int bytesPerPixel = tile.Format.BytesPerPixel();
            for (int y = 0; y < PixelHeight; y += tile.PixelHeight)
            {
                for (int x = 0; x < PixelWidth; x += tile.PixelWidth)
                {
                    var rect = new Int32Rect(0, 0, Math.Min(tile.PixelWidth, PixelWidth - x), Math.Min(tile.PixelHeight, PixelHeight - y));
                    tile.CopyPixels(rect, tiled.BufferAt(x, y), tiled.Stride * (rect.Height - 1) + rect.Width * bytesPerPixel, tiled.Stride);
                }
            }

            if (Opacity != 1.0 && bytesPerPixel == 4 && tile.Format.HasAlpha())
            {
                bool premultiplied = tile.Format == PixelFormats.Pbgra32;
                float opacity = (float)Math.Clamp(Opacity, 0.0, 1.0);
                for (int y = 0; y < PixelHeight; y++)
                {
                    byte* p = (byte*)tiled.BufferAt(0, y);
                    for (int x = 0; x < PixelWidth; x++, p += 4)
                    {
                        p[3] = (byte)(p[3] * opacity + 0.5f);
                        if (premultiplied)
                        {
                            p[0] = (byte)(p[0] * opacity + 0.5f);
                            p[1] = (byte)(p[1] * opacity + 0.5f);
                            p[2] = (byte)(p[2] * opacity + 0.5f);
                        }
                    }
                }
            }

            tiled.Freeze();
            _watermark = tiled;
            _watermarkPrepared = true;
        }
    }

    /// <summary>
    /// Copies the alpha samples of the source back over the composite; the alpha is the last of
    /// the four samples of a pixel.
    /// </summary>
    private unsafe void RestoreSourceAlpha(Int32Rect sourceRect, nint buffer, int stride)
    {
        if (Source.Format != Format)
            return;

        int bytesPerPixel = Format.BytesPerPixel();
        int sampleSize = bytesPerPixel / 4;
        int rowBytes = sourceRect.Width * bytesPerPixel;
        var row = new byte[rowBytes];
        for (int y = 0; y < sourceRect.Height; y++)
        {
            Source.CopyPixels(new Int32Rect(sourceRect.X, sourceRect.Y + y, sourceRect.Width, 1), row, rowBytes, 0);
            byte* dst = (byte*)buffer + y * stride;
            for (int x = 0; x < sourceRect.Width; x++)
            {
                int alpha = x * bytesPerPixel + 3 * sampleSize;
                for (int i = 0; i < sampleSize; i++)
                    dst[alpha + i] = row[alpha + i];
            }
        }
    }
}
