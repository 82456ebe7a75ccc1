using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging;

/// <summary>
/// One tile of a TiledBitmap: the part of the image it covers and the pixel memory it loads on
/// demand.
/// </summary>
public interface IBitmapTile
{
    Int32Rect SourceRect { get; }

    Int32Rect SourceRectWithOverlap { get; }

    IntPtr Buffer { get; }

    int BufferSize { get; }

    int BufferStride { get; }

    bool IsLoaded { get; }

    void Load(bool init = false);

    void Unload();

    void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride);

    void WritePixels(Int32Rect sourceRect, BitmapSource source, int destinationX, int destinationY);

    void WritePixels(Int32Rect sourceRect, IBitmapTile source, int destinationX, int destinationY);

    void WritePixels(Int32Rect sourceRect, IntPtr sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY);
}
