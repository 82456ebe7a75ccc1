/*
 * Stores a four-channel float image as a row-major array of PixelRgba128F, 16 bytes per pixel, and
 * converts from and to WPF bitmaps through the Rgba128Float format. It does per-pixel arithmetic
 * and extracts single channels into new Image1F instances, which the single-channel filters and
 * pyramid functions can take. Operator * with an Image1F scales each pixel by the matching mono
 * value. As in Image1F, operators build new images, and Minimum and Maximum are valid only after
 * ComputeBasicStats.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Imaging.Primitives
{
    public class Image4F
    {
        public Image4F(int width, int height)
        {
            mWidth = width;
            mHeight = height;
            mPixels = new PixelRgba128F[mWidth * mHeight];
        }

        /// <summary>
        /// Pins the struct array so the converter can write Rgba128Float data straight into it.
        /// This relies on each PixelRgba128F occupying 16 bytes in the order the format writes its
        /// channels, matching Stride. The handle is freed after the copy.
        /// </summary>
        public Image4F(BitmapSource source)
        {
            mWidth = source.PixelWidth;
            mHeight = source.PixelHeight;
            mPixels = new PixelRgba128F[mWidth * mHeight];

            var bufferHandle = GCHandle.Alloc(mPixels, GCHandleType.Pinned);
            var buffer = bufferHandle.AddrOfPinnedObject();
            var convertedBitmap = new FormatConvertedBitmap(source, PixelFormats.Rgba128Float, null, 0.5);
            convertedBitmap.CopyPixels(new Int32Rect(0, 0, mWidth, mHeight), buffer, BufferSize, Stride);
            bufferHandle.Free();
        }

        /// <summary>
        /// Reverse of the constructor: wraps the pinned array as an Rgba128Float BitmapSource at 96
        /// dpi, converts it to the target's format and copies it into the target's buffer before
        /// releasing the handle.
        /// </summary>
        public void CopyTo(BufferedBitmap bs)
        {
            var bufferHandle = GCHandle.Alloc(mPixels, GCHandleType.Pinned);
            var buffer = bufferHandle.AddrOfPinnedObject();
            var bitmap = BitmapSource.Create(Width, Height, 96, 96, PixelFormats.Rgba128Float, null, buffer, BufferSize, Stride);
            var convertedBitmap = new FormatConvertedBitmap(bitmap, bs.Format, null, 0.5);
            convertedBitmap.CopyPixels(new Int32Rect(0, 0, mWidth, mHeight), bs.Buffer, bs.BufferSize(), bs.BufferStride());
            bufferHandle.Free();
        }

        public int Width { get { return mWidth; } }

        public int Height { get { return mHeight; } }

        public int Channels { get { return 4; } }

        public PixelRgba128F[] Pixels { get { return mPixels; } }

        public int PixelCount { get { return mWidth * mHeight; } }

        public int BufferSize { get { return mHeight * Stride; } }

        /// <summary>
        /// 16 bytes per pixel, four 4-byte floats; for example, 100 wide gives 1600.
        /// </summary>
        public int Stride { get { return mWidth * 16; } }

        /// <summary>
        /// Row-major lookup; as in Image1F, the only bounds check is the array's own.
        /// </summary>
        public PixelRgba128F GetPixel(int x, int y)
        {
            return mPixels[x + y * mWidth];
        }

        public void SetPixel(int x, int y, PixelRgba128F pixel)
        {
            mPixels[x + y * mWidth] = pixel;
        }

        /// <summary>
        /// 0 selects R, 1 G and 2 B, and any other value, including a negative one, selects A. The
        /// result is a new image, so edits to it do not reach this one.
        /// </summary>
        public Image1F GetChannel(int channel)
        {
            var result = new Image1F(Width, Height);

            if (channel == 0)
            {
                for (var i = 0; i < PixelCount; ++i)
                    result.Pixels[i] = mPixels[i].R;
            }
            else if (channel == 1)
            {
                for (var i = 0; i < PixelCount; ++i)
                    result.Pixels[i] = mPixels[i].G;
            }
            else if (channel == 2)
            {
                for (var i = 0; i < PixelCount; ++i)
                    result.Pixels[i] = mPixels[i].B;
            }
            else
            {
                for (var i = 0; i < PixelCount; ++i)
                    result.Pixels[i] = mPixels[i].A;
            }

            return result;
        }

        public Image1F GetRChannel()
        {
            return GetChannel(0);
        }

        public Image1F GetGChannel()
        {
            return GetChannel(1);
        }

        public Image1F GetBChannel()
        {
            return GetChannel(2);
        }

        public Image1F GetAChannel()
        {
            return GetChannel(3);
        }

        /// <summary>
        /// Copies each pixel's L value into a new mono image of the same size.
        /// </summary>
        public Image1F GetLChannel()
        {
            var result = new Image1F(Width, Height);

            for (var i = 0; i < PixelCount; ++i)
                result.Pixels[i] = mPixels[i].L;

            return result;
        }

        /// <summary>
        /// Sizes the result from image1, so image2 must have at least as many pixels;
        /// PixelRgba128F's operators do the per-pixel arithmetic, here and in the operators below.
        /// </summary>
        public static Image4F operator +(Image4F image1, Image4F image2)
        {
            var result = new Image4F(image1.Width, image1.Height);

            var count = image1.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = image1.Pixels[count] + image2.Pixels[count];
            }

            return result;
        }

        public static Image4F operator -(Image4F image1, Image4F image2)
        {
            var result = new Image4F(image1.Width, image1.Height);

            var count = image1.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = image1.Pixels[count] - image2.Pixels[count];
            }

            return result;
        }

        public static Image4F operator *(Image4F image1, Image4F image2)
        {
            var result = new Image4F(image1.Width, image1.Height);

            var count = image1.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = image1.Pixels[count] * image2.Pixels[count];
            }

            return result;
        }

        public static Image4F operator /(Image4F image1, Image4F image2)
        {
            var result = new Image4F(image1.Width, image1.Height);

            var count = image1.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = image1.Pixels[count] / image2.Pixels[count];
            }

            return result;
        }

        /// <summary>
        /// Multiplies each pixel by the float at the same index of image2, using PixelRgba128F's
        /// pixel-by-float operator; image2 must hold at least PixelCount values.
        /// </summary>
        public static Image4F operator *(Image4F image1, Image1F image2)
        {
            var result = new Image4F(image1.Width, image1.Height);

            var count = image1.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = image1.Pixels[count] * image2.Pixels[count];
            }

            return result;
        }

        public static Image4F operator +(Image4F image, float scalar)
        {
            var result = new Image4F(image.Width, image.Height);

            var count = image.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = image.Pixels[count] + scalar;
            }

            return result;
        }

        public static Image4F operator -(Image4F image, float scalar)
        {
            var result = new Image4F(image.Width, image.Height);

            var count = image.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = image.Pixels[count] - scalar;
            }

            return result;
        }

        public static Image4F operator *(Image4F image, float scalar)
        {
            var result = new Image4F(image.Width, image.Height);

            var count = image.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = image.Pixels[count] * scalar;
            }

            return result;
        }

        public static Image4F operator /(Image4F image, float scalar)
        {
            var result = new Image4F(image.Width, image.Height);

            var count = image.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = image.Pixels[count] / scalar;
            }

            return result;
        }

        /// <summary>
        /// Finds the smallest and largest channel values over all pixels from each pixel's Minimun
        /// and Maximum, and needs at least one pixel. Two separate ifs are used because every pixel
        /// is tested against both bounds.
        /// </summary>
        public void ComputeBasicStats()
        {
            mMinimum = mPixels[0].Minimun;
            mMaximum = mPixels[0].Maximum;

            for (var i = 1; i < PixelCount; ++i)
            {
                var min = mPixels[i].Minimun;
                var max = mPixels[i].Maximum;

                if (min < mMinimum)
                    mMinimum = min;
                if (max > mMaximum)
                    mMaximum = max;
            }
        }

        /// <summary>
        /// Valid only after ComputeBasicStats; 0 before it has run.
        /// </summary>
        public float Minimum { get { return mMinimum; } }

        public float Maximum { get { return mMaximum; } }

        private int mWidth;

        private int mHeight;

        /// <summary>
        /// Owned by this image but exposed through Pixels, so callers can edit pixels in place.
        /// </summary>
        private PixelRgba128F[] mPixels;

        private float mMinimum;

        private float mMaximum;
    }
}
