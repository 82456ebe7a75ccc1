/*
 * Holds an image together with a byte mask of the same size. GetMask treats mask bytes above 127
 * as masked, while GetBox and AnyMaskedPixel count any nonzero byte. The constructors build the
 * pair from IPP images or WPF bitmaps, and each one sets BBox either to the bounding box of
 * nonzero mask pixels or to empty. Clone, Downscale, PyrDown and ResizeTo allocate new images and
 * return a fresh instance, reading the source without changing it. The pixel accessors read and
 * write raw channel bytes through unchecked pointers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging;

public class MaskedImageTest
{
    public readonly int Height;

    public readonly int Width;

    public readonly IppImage Image;

    public readonly IppImage Mask;

    /// <summary>
    /// Bounding box of nonzero mask pixels, or Int32Rect.Empty when there are none; it is set at
    /// construction and is not updated by SetMask.
    /// </summary>
    private Int32Rect bbox;

    public Int32Rect BBox
    {
        get
        {
            return bbox;
        }
        set
        {
            bbox = value;
        }
    }

    public MaskedImageTest(IppImage image, IppImage mask)
    {
        Width = image.Width;
        Height = image.Height;
        Image = image;
        Mask = mask;
        BBox = GetBox(mask);
    }

    /// <summary>
    /// Builds an unmasked instance. The whole mask buffer, including a border of maskBorder pixels,
    /// is filled first and the interior is then cleared, so only border bytes are nonzero.
    /// </summary>
    public MaskedImageTest(IppImage image, int maskBorder)
    {
        Width = image.Width;
        Height = image.Height;
        Image = image;
        Mask = new IppImage(image.Width, image.Height, IppFormat.ippFormat_8u_C1, new Int32Thickness(maskBorder), isRGB: true, "1");
        IPP.Set_8u_C1R(205, Mask, Mask.Stride, Mask.Bounds.Inflate(Mask.BorderInMem));
        IPP.Set_8u_C1R(0, Mask, Mask.Stride, Mask.Bounds);
        BBox = Int32Rect.Empty;
    }

    /// <summary>
    /// Scans only the interior rows, not the border, for nonzero bytes. Example: nonzero pixels at
    /// (2,3) and (5,4) give x 2, y 3, width 4, height 2; an all-zero mask returns Int32Rect.Empty.
    /// </summary>
    public unsafe Int32Rect GetBox(IppImage mask)
    {
        int minX = int.MaxValue;
        int minY = int.MaxValue;
        int maxX = int.MinValue;
        int maxY = int.MinValue;
        for (int i = 0; i < mask.Height; i++)
        {
            byte* ptr = (byte*)mask.GetBuffer(0, i);
            for (int j = 0; j < mask.Width; j++)
            {
                if (*ptr++ != 0)
                {
                    minX = Math.Min(minX, j);
                    maxX = Math.Max(maxX, j);
                    minY = Math.Min(minY, i);
                    maxY = Math.Max(maxY, i);
                }
            }
        }

        if (minX == int.MaxValue)
        {
            return Int32Rect.Empty;
        }

        return new Int32Rect(minX, minY, maxX - minX + 1, maxY - minY + 1);
    }

    /// <summary>
    /// Converts the bitmaps into IPP images: 3-channel RGB for the picture and single-channel for
    /// the mask.
    /// </summary>
    public MaskedImageTest(BitmapSource image, BitmapSource mask)
    {
        Width = image.PixelWidth;
        Height = image.PixelHeight;
        Image = IppImage.Create(image, image.Bounds(), 0, IppFormat.ippFormat_8u_C3, IppChannelOrder.RGB);
        Mask = IppImage.Create(mask, mask.Bounds(), 0, IppFormat.ippFormat_8u_C1, IppChannelOrder.Default);
        BBox = GetBox(Mask);
    }

    /// <summary>
    /// Thresholds at 127, so an interpolated mask value such as 128 counts as masked while 127 does
    /// not.
    /// </summary>
    public unsafe bool GetMask(int x, int y)
    {
        return *(byte*)Mask.FastGetBuffer(x, y) > 127;
    }

    /// <summary>
    /// Writes 255 or 0; BBox is not recomputed.
    /// </summary>
    public unsafe void SetMask(int x, int y, bool value)
    {
        *(sbyte*)Mask.FastGetBuffer(x, y) = (sbyte)(value ? 255 : 0);
    }

    /// <summary>
    /// Packs the first channel into the low byte: channels 10, 20, 30 give 0x1E140A. SetPixel(uint)
    /// unpacks the same layout.
    /// </summary>
    public unsafe uint GetPixel(int x, int y)
    {
        byte* ptr = (byte*)Image.FastGetBuffer(x, y);
        return (uint)(*ptr | (ptr[1] << 8) | (ptr[2] << 16));
    }

    public unsafe void GetPixel(int x, int y, ref byte r, ref byte g, ref byte b)
    {
        byte* ptr = (byte*)Image.FastGetBuffer(x, y);
        r = *ptr;
        g = ptr[1];
        b = ptr[2];
    }

    public unsafe void SetPixel(int x, int y, uint c1)
    {
        byte* ptr = (byte*)Image.FastGetBuffer(x, y);
        *ptr = (byte)(c1 & 0xFF);
        ptr[1] = (byte)((c1 >> 8) & 0xFF);
        ptr[2] = (byte)(c1 >> 16);
    }

    public unsafe void SetPixel(int x, int y, byte r, byte g, byte b)
    {
        byte* ptr = (byte*)Image.FastGetBuffer(x, y);
        *ptr = r;
        ptr[1] = g;
        ptr[2] = b;
    }

    /// <summary>
    /// Returns at the first nonzero interior byte, so any nonzero value counts, unlike the
    /// above-127 test in GetMask.
    /// </summary>
    public unsafe bool AnyMaskedPixel()
    {
        for (int i = 0; i < Height; i++)
        {
            byte* ptr = (byte*)Mask.FastGetBuffer(i);
            for (int j = 0; j < Width; j++)
            {
                if (*ptr++ != 0)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Copies the image without a border and the mask including its border, and supports only 8-bit
    /// 3-channel images; BBox is recomputed from the copied mask.
    /// </summary>
    public MaskedImageTest Clone()
    {
        IppImage image = new IppImage(Width, Height, Image.Format, default(Int32Thickness), isRGB: true, "1");
        IppImage mask = new IppImage(Width, Height, Mask.Format, Mask.BorderInMem, isRGB: true, "1");
        if (image.Format == IppFormat.ippFormat_8u_C3)
        {
            IPP.Copy_8u_C3R(Image, Image.Stride, image, image.Stride, image.Bounds);
        }
        else
        {
            throw new NotImplementedException();
        }

        IPP.Copy_8u_C1R(Mask, Mask.Stride, mask, mask.Stride, mask.Bounds.Inflate(mask.BorderInMem));
        return new MaskedImageTest(image, mask);
    }

    /// <summary>
    /// Clears only the interior of the copied mask, so its border bytes keep their values, while
    /// BBox still holds the box computed before the clear.
    /// </summary>
    public MaskedImageTest CloneImageOnly()
    {
        MaskedImageTest maskedImageTest = Clone();
        IPP.Set_8u_C1R(0, maskedImageTest.Mask, maskedImageTest.Mask.Stride, maskedImageTest.Mask.Bounds);
        return maskedImageTest;
    }

    /// <summary>
    /// Halves each dimension with integer division, so 7x5 becomes 3x2, and accepts 8-bit images
    /// with 3 or 4 channels.
    /// </summary>
    public MaskedImageTest Downscale()
    {
        int width = Width / 2;
        int height = Height / 2;
        IppImage image = new IppImage(width, height, Image.Format, default(Int32Thickness), isRGB: true, "1");
        IppImage mask = new IppImage(width, height, Mask.Format, Mask.BorderInMem, isRGB: true, "1");
        if (image.Format == IppFormat.ippFormat_8u_C3)
        {
            IPP.Resize_8u(Image, Image.Size, Image.Stride, image, image.Size, image.Stride, new Int32Point(0, 0), image.Size, 3, IppiInterpolationType.ippLinear, 1f / 3f, 1f / 3f, 3, IppiBorderType.ippBorderRepl);
        }
        else
        {
            if (image.Format != IppFormat.ippFormat_8u_C4)
            {
                throw new NotImplementedException();
            }

            IPP.Resize_8u(Image, Image.Size, Image.Stride, image, image.Size, image.Stride, new Int32Point(0, 0), image.Size, 4, IppiInterpolationType.ippLinear, 1f / 3f, 1f / 3f, 3, IppiBorderType.ippBorderRepl);
        }

        // Filling the whole buffer first gives the border its value; the resize then overwrites
        // only the interior. Linear interpolation can leave mask values between 0 and 255 along
        // mask edges.
        IPP.Set_8u_C1R(205, mask, mask.Stride, mask.Bounds.Inflate(mask.BorderInMem));
        IPP.Resize_8u(Mask, Mask.Size, Mask.Stride, mask, mask.Size, mask.Stride, new Int32Point(0, 0), mask.Size, 1, IppiInterpolationType.ippLinear, 1f / 3f, 1f / 3f, 3, IppiBorderType.ippBorderRepl);
        return new MaskedImageTest(image, mask);
    }

    /// <summary>
    /// Produces the same halving by linear resize as Downscale.
    /// </summary>
    public MaskedImageTest PyrDown(short[] kernel)
    {
        int width = Width / 2;
        int height = Height / 2;
        IppImage image = new IppImage(width, height, Image.Format, default(Int32Thickness), isRGB: true, "1");
        IppImage mask = new IppImage(width, height, Mask.Format, Mask.BorderInMem, isRGB: true, "1");
        if (image.Format == IppFormat.ippFormat_8u_C3)
        {
            IPP.Resize_8u(Image, Image.Size, Image.Stride, image, image.Size, image.Stride, new Int32Point(0, 0), image.Size, 3, IppiInterpolationType.ippLinear, 1f / 3f, 1f / 3f, 3, IppiBorderType.ippBorderRepl);
        }
        else
        {
            if (image.Format != IppFormat.ippFormat_8u_C4)
            {
                throw new NotImplementedException();
            }

            IPP.Resize_8u(Image, Image.Size, Image.Stride, image, image.Size, image.Stride, new Int32Point(0, 0), image.Size, 4, IppiInterpolationType.ippLinear, 1f / 3f, 1f / 3f, 3, IppiBorderType.ippBorderRepl);
        }

        IPP.Set_8u_C1R(205, mask, mask.Stride, mask.Bounds.Inflate(mask.BorderInMem));
        IPP.Resize_8u(Mask, Mask.Size, Mask.Stride, mask, mask.Size, mask.Stride, new Int32Point(0, 0), mask.Size, 1, IppiInterpolationType.ippLinear, 1f / 3f, 1f / 3f, 3, IppiBorderType.ippBorderRepl);
        return new MaskedImageTest(image, mask);
    }

    /// <summary>
    /// Resizes to any given size and is used by ExpectationMaximization to reach the next finer
    /// level. Only 8-bit 3-channel images are supported, and the mask keeps its border width.
    /// </summary>
    internal MaskedImageTest ResizeTo(int width, int height)
    {
        IppImage image = new IppImage(width, height, Image.Format, default(Int32Thickness), isRGB: true, "1");
        Int32Thickness borderInMem = Mask.BorderInMem;
        IppImage mask = new IppImage(width, height, Mask.Format, borderInMem, isRGB: true, "1");
        if (image.Format == IppFormat.ippFormat_8u_C3)
        {
            IPP.Resize_8u(Image, Image.Size, Image.Stride, image, image.Size, image.Stride, new Int32Point(0, 0), image.Size, 3, IppiInterpolationType.ippLinear, 1f / 3f, 1f / 3f, 3, IppiBorderType.ippBorderRepl);
        }
        else
        {
            throw new NotImplementedException();
        }

        IPP.Set_8u_C1R(205, mask, mask.Stride, mask.Bounds.Inflate(mask.BorderInMem));
        IPP.Resize_8u(Mask, Mask.Size, Mask.Stride, mask, mask.Size, mask.Stride, new Int32Point(0, 0), mask.Size, 1, IppiInterpolationType.ippLinear, 1f / 3f, 1f / 3f, 3, IppiBorderType.ippBorderRepl);
        return new MaskedImageTest(image, mask);
    }
}
