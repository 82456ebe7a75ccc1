/*
 * Wraps an existing IppImage as a CustomBitmap without allocating new pixel storage. It reports a
 * fixed 96 DPI and no palette, and takes its size and pixel format from the image. Pixel reads
 * resolve the address of the requested rectangle's top-left corner in the image, then copy row by
 * row into the caller's buffer. Buffer, stride and border details are passed straight through from
 * the image.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Memory;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class IppImageBitmap : CustomBitmap
{
    private IppImage _image;
    public IppImageBitmap(IppImage image)
    {
        _image = image;
    }

    public IppImage Image => _image;
    public override double DpiX => 96;
    public override double DpiY => 96;

    public override PixelFormat Format => IPP.GetPixelFormat(_image.Format, !_image.IsRGB);

    public Int32Rect AvailableBounds => _image.BoundsWithBorder;

    public override int PixelWidth => _image.Width;
    public override int PixelHeight => _image.Height;
    public override BitmapPalette Palette => null;


    public IntPtr BufferAt(int x, int y)
    {
        return _image[x, y];
    }

    public bool OwnsHandle => _image.OwnsHandle;
    public IntPtr Buffer => _image.Buffer;
    public int Stride => _image.Stride;
    public Int32Thickness BorderInMem => _image.BorderInMem;

    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        // Copies sourceRect.Height rows of Width * BytesPerPixel bytes each. For example, a
        // 10-pixel-wide rect at 4 bytes per pixel moves 40 bytes per row, reading with the image
        // stride and writing with the caller's stride.
        BufferUtil.CopyPixelBuffer(buffer, bufferSize, stride, _image[sourceRect.X, sourceRect.Y], _image.BufferSize, _image.Stride, sourceRect.Height, sourceRect.Width * _image.BytesPerPixel);
    }

    /// <summary>
    /// Performs the same row copy as CopyPixelsCore, but it is public, so callers can reach it
    /// without going through the base CopyPixels path.
    /// </summary>
    public void CopyPixelsNoCheck(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
        BufferUtil.CopyPixelBuffer(buffer, bufferSize, stride, _image[sourceRect.X, sourceRect.Y], _image.BufferSize, _image.Stride, sourceRect.Height, sourceRect.Width * _image.BytesPerPixel);
    }
}
