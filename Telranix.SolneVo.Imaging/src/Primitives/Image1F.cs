/*
 * Stores a single-channel float image in a row-major array, indexed x + y * Width. It converts
 * from and to WPF bitmaps and copies or remaps rectangular regions. It also does per-pixel
 * arithmetic, separable convolution and Gaussian pyramid steps. Whole-image operators and pyramid
 * functions return new images, while CopyTo, SetPixel and Pow write into existing ones.
 * PyramidDown halves each dimension, rounding up, and PyramidUp doubles them by zero insertion
 * followed by a binomial filter scaled by 4. The Int32Rect overloads of both do the same work on a
 * rectangle only. Minimum and Maximum hold values only after ComputeBasicStats has run.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Imaging.Primitives
{
    /// <summary>
    /// Width, Height, GetPixel and SetPixel are virtual, and Left/Top/Right/Bottom are protected
    /// virtual, so a subclass can change them. The arithmetic operators read Pixels directly and so
    /// bypass any such override.
    /// </summary>
    public class Image1F
    {
        internal Image1F()
        {
        }

        /// <summary>
        /// Raises every pixel to the power y in place; following Math.Pow, a negative pixel with a
        /// non-integer y becomes NaN.
        /// </summary>
        public void Pow(float y)
        {
            for (var i = 0; i < PixelCount; ++i)
                Pixels[i] = (float)Math.Pow(Pixels[i], y);
        }

        public Image1F(int width, int height)
        {
            mWidth = width;
            mHeight = height;
            mPixels = new float[mWidth * mHeight];
        }

        /// <summary>
        /// Stores the given array without copying it, so writes through either reference are
        /// shared; the array must hold at least width * height values.
        /// </summary>
        public Image1F(int width, int height, float[] pixels)
        {
            mWidth = width;
            mHeight = height;
            mPixels = pixels;
        }

        /// <summary>
        /// Converts any source format to Gray32Float and copies its rows, Width * 4 bytes each,
        /// straight into the float array.
        /// </summary>
        public Image1F(BitmapSource source)
        {
            mWidth = source.PixelWidth;
            mHeight = source.PixelHeight;
            mPixels = new float[mWidth * mHeight];

            var convertedBitmap = new FormatConvertedBitmap(source, PixelFormats.Gray32Float, null, 0.5);
            convertedBitmap.CopyPixels(mPixels, Stride, 0);
        }

        /// <summary>
        /// Pins the pixel array so its address can back a temporary Gray32Float BitmapSource at 96
        /// dpi. That bitmap is converted to the target's format and copied into the target's
        /// buffer, and the handle is freed only after the copy.
        /// </summary>
        public void CopyTo(BufferedBitmap bs)
        {
            var bufferHandle = GCHandle.Alloc(mPixels, GCHandleType.Pinned);
            var buffer = bufferHandle.AddrOfPinnedObject();
            var bitmap = BitmapSource.Create(Width, Height, 96, 96, PixelFormats.Gray32Float, null, buffer, BufferSize, Stride);
            var convertedBitmap = new FormatConvertedBitmap(bitmap, bs.Format, null, 0.5);
            convertedBitmap.CopyPixels(new Int32Rect(0, 0, mWidth, mHeight), bs.Buffer, bs.BufferSize(), bs.BufferStride());
            bufferHandle.Free();
        }

        /// <summary>
        /// Passes each pixel of the w by h rectangle at (x, y) through
        /// MathHelper.LocalLaplacianRemap with g0, sigmaR, alpha and beta, and writes the result to
        /// the same coordinates in dst. Only this image's Left/Top/Right/Bottom bounds are checked.
        /// </summary>
        public void CopyTo(Image1F dst, int x, int y, int w, int h,
                           float g0, float sigmaR, float alpha, float beta)
        {
            for (var j = 0; j < h; ++j)
            {
                // Rows above Top are skipped. Because j only grows, the first row at or past
                // Bottom ends the loop; columns are handled the same way.
                if (j + y < Top)
                    continue;
                if (j + y >= Bottom)
                    break;

                for (var i = 0; i < w; ++i)
                {
                    if (i + x < Left)
                        continue;
                    if (i + x >= Right)
                        break;

                    var pixel = GetPixel(i + x, j + y);
                    pixel = MathHelper.LocalLaplacianRemap(pixel, g0, sigmaR, alpha, beta);
                    dst.SetPixel(i + x, j + y, pixel);
                }
            }
        }

        public void Crop(int x, int y, int w, int h)
        {
            var cropped = new Image1F(w, h);
        }

        /// <summary>
        /// Copies sourceRect to the point (destinationX, destinationY) in dst.
        /// </summary>
        public void CopyTo(Image1F dst, Int32Rect sourceRect,
                           int destinationX, int destinationY)
        {
            CopyTo(dst, sourceRect.X, sourceRect.Y, sourceRect.Width, sourceRect.Height,
                   destinationX, destinationY);
        }

        /// <summary>
        /// Copies sourceRect to the same coordinates in dst.
        /// </summary>
        public void CopyTo(Image1F dst, Int32Rect sourceRect)
        {
            CopyTo(dst, sourceRect.X, sourceRect.Y, sourceRect.Width, sourceRect.Height, sourceRect.X, sourceRect.Y);
        }

        /// <summary>
        /// Clips against both images: a row or column before 0 in either image is skipped, and the
        /// first one past either image's edge ends that loop. For example, x = -2, w = 5 and dx = 0
        /// skips i = 0 and 1, then copies source columns 0..2 to destination columns 2..4.
        /// </summary>
        public void CopyTo(Image1F dst, int x, int y, int w, int h,
                           int dx, int dy)
        {
            for (var j = 0; j < h; ++j)
            {
                var tj = y + j;
                var tdj = dy + j;

                if (tj < 0 || tdj < 0)
                    continue;
                if (tj >= Height || tdj >= dst.Height)
                    break;

                for (var i = 0; i < w; ++i)
                {
                    var ti = x + i;
                    var tdi = dx + i;

                    if (ti < 0 || tdi < 0)
                        continue;
                    if (ti >= Width || tdi >= dst.Width)
                        break;

                    dst.SetPixel(tdi, tdj, GetPixel(ti, tj));
                }
            }
        }

        public virtual int Width { get { return mWidth; } }

        public virtual int Height { get { return mHeight; } }

        public Int32Size Size => new Int32Size(Width, Height);

        public int Channels { get { return 1; } }

        public float[] Pixels { get { return mPixels; } }

        public int PixelCount { get { return Width * Height; } }

        /// <summary>
        /// Bytes per row at four bytes per float; for example, 640 wide gives 2560.
        /// </summary>
        public int Stride { get { return Width * sizeof(float); } }

        public int BufferSize { get { return Height * Stride; } }

        /// <summary>
        /// Returns 0 for an empty image.
        /// </summary>
        public float GetSum()
        {
            var sum = 0.0f;
            for (var i = 0; i < PixelCount; ++i)
            {
                sum += Pixels[i];
            }

            return sum;
        }

        /// <summary>
        /// Row-major lookup. Callers must keep 0 ≤ x &lt; Width and 0 ≤ y &lt; Height, because the
        /// only check is the array's own bounds.
        /// </summary>
        public virtual float GetPixel(int x, int y)
        {
            return mPixels[x + y * mWidth];
        }

        /// <summary>
        /// Copies row y into a new Width by 1 image.
        /// </summary>
        public Image1F GetRow(int y)
        {
            var row = new Image1F(Width, 1);

            var index = mWidth * y;

            for (var i = 0; i < mWidth; ++i)
                row.Pixels[i] = mPixels[index + i];

            return row;
        }

        public virtual void SetPixel(int x, int y, float pixel)
        {
            mPixels[x + y * mWidth] = pixel;
        }

        /// <summary>
        /// Sizes the result from image1 and walks its PixelCount from the last index down, so
        /// image2 must have at least as many pixels. The other image and scalar operators below
        /// follow the same pattern.
        /// </summary>
        public static Image1F operator +(Image1F image1, Image1F image2)
        {
            var result = new Image1F(image1.Width, image1.Height);

            var count = image1.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = image1.Pixels[count] + image2.Pixels[count];
            }

            return result;
        }

        public static Image1F operator -(Image1F image1, Image1F image2)
        {
            var result = new Image1F(image1.Width, image1.Height);

            var count = image1.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = image1.Pixels[count] - image2.Pixels[count];
            }

            return result;
        }

        public static Image1F operator *(Image1F image1, Image1F image2)
        {
            var result = new Image1F(image1.Width, image1.Height);

            var count = image1.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = image1.Pixels[count] * image2.Pixels[count];
            }

            return result;
        }

        public static Image1F operator /(Image1F image1, Image1F image2)
        {
            var result = new Image1F(image1.Width, image1.Height);

            var count = image1.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = image1.Pixels[count] / image2.Pixels[count];
            }

            return result;
        }

        public static Image1F operator +(Image1F image, float scalar)
        {
            var result = new Image1F(image.Width, image.Height);

            var count = image.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = image.Pixels[count] + scalar;
            }

            return result;
        }

        public static Image1F operator +(float scalar, Image1F image)
        {
            var result = new Image1F(image.Width, image.Height);

            var count = image.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = image.Pixels[count] + scalar;
            }

            return result;
        }

        public static Image1F operator -(Image1F image, float scalar)
        {
            var result = new Image1F(image.Width, image.Height);

            var count = image.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = image.Pixels[count] - scalar;
            }

            return result;
        }

        /// <summary>
        /// Computes scalar minus each pixel, the reverse of the image-minus-scalar operator above.
        /// </summary>
        public static Image1F operator -(float scalar, Image1F image)
        {
            var result = new Image1F(image.Width, image.Height);

            var count = image.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = scalar - image.Pixels[count];
            }

            return result;
        }

        public static Image1F operator *(Image1F image, float scalar)
        {
            var result = new Image1F(image.Width, image.Height);

            var count = image.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = image.Pixels[count] * scalar;
            }

            return result;
        }

        public static Image1F operator *(float scalar, Image1F image)
        {
            var result = new Image1F(image.Width, image.Height);

            var count = image.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = scalar * image.Pixels[count];
            }

            return result;
        }

        /// <summary>
        /// Multiplies by the reciprocal of scalar, computed once, instead of dividing every pixel;
        /// results can differ from true division in the last bit.
        /// </summary>
        public static Image1F operator /(Image1F image, float scalar)
        {
            var result = new Image1F(image.Width, image.Height);

            var i = 1 / scalar;
            var count = image.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = image.Pixels[count] * i;
            }

            return result;
        }

        /// <summary>
        /// Divides scalar by each pixel, so a zero pixel gives an infinity, or NaN when scalar is
        /// also 0.
        /// </summary>
        public static Image1F operator /(float scalar, Image1F image)
        {
            var result = new Image1F(image.Width, image.Height);

            var count = image.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = scalar / image.Pixels[count];
            }

            return result;
        }

        /// <summary>
        /// Rounds each pixel up with Math.Ceiling; for example, 1.2 becomes 2 and -1.2 becomes -1.
        /// </summary>
        public static Image1F ToInt(Image1F image)
        {
            var result = new Image1F(image.Width, image.Height);

            var count = image.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = (float)Math.Ceiling(image.Pixels[count]);
            }

            return result;
        }

        /// <summary>
        /// Applies Max with min first and then Min with max, so if min exceeds max every pixel
        /// becomes max.
        /// </summary>
        public static Image1F Clamp(Image1F image, float min, float max)
        {
            var result = new Image1F(image.Width, image.Height);

            var count = image.PixelCount;
            while (count-- > 0)
            {
                result.Pixels[count] = Math.Min(Math.Max(image.Pixels[count], min), max);
            }

            return result;
        }

        /// <summary>
        /// Needs at least one pixel. The else-if is enough because, once both bounds start at the
        /// first pixel, no value can be both below the minimum and above the maximum. Later edits
        /// do not refresh the results, so call it again after changing pixels.
        /// </summary>
        public void ComputeBasicStats()
        {
            mMinimum = mMaximum = Pixels[0];

            for (var i = 1; i < PixelCount; ++i)
            {
                var pixel = Pixels[i];
                if (pixel < mMinimum)
                    mMinimum = pixel;
                else if (pixel > mMaximum)
                    mMaximum = pixel;
            }
        }

        /// <summary>
        /// Meaningful only after ComputeBasicStats; 0 before it has run.
        /// </summary>
        public float Minimum { get { return mMinimum; } }

        public float Maximum { get { return mMaximum; } }

        /// <summary>
        /// Region bounds read only by the remapping CopyTo; by default they cover the whole image.
        /// </summary>
        protected virtual int Left { get { return 0; } }

        protected virtual int Top { get { return 0; } }

        protected virtual int Right { get { return mWidth; } }

        protected virtual int Bottom { get { return mHeight; } }

        /// <summary>
        /// Separable filter. The horizontal pass writes into temp stored transposed (Height wide,
        /// Width high), and the vertical pass reads it back transposed. Each output is divided by
        /// the sum of the taps that fell inside the image, so edge pixels are not darkened, and
        /// factor is applied once, in the second pass. Kernels are expected to have odd length,
        /// centred at index (Length - 1) / 2.
        /// </summary>
        public static Image1F Convolve(Image1F image, float[] kernelX, float[] kernelY, float factor = 1.0f)
        {
            var dst = new Image1F(image.Width, image.Height);
            var temp = new Image1F(image.Height, image.Width);

            // Half-widths; a 5-tap kernel gives 2, so taps run from -2 to +2.
            var kx = (kernelX.Length - 1) / 2;
            var ky = (kernelY.Length - 1) / 2;

            for (var y = 0; y < image.Height; ++y)
            {
                for (var x = 0; x < image.Width; ++x)
                {
                    var weight = 0.0f;
                    var value = 0.0f;

                    // Taps left of the image are skipped, and the first tap past the right edge
                    // ends the loop because later taps lie further right.
                    for (var kx2 = -kx; kx2 <= kx; ++kx2)
                    {
                        var txk = x + kx2;
                        if (txk < 0)
                            continue;
                        if (txk >= image.Width)
                            break;

                        var kernel = kernelX[kx + kx2];
                        value += image.GetPixel(txk, y) * kernel;
                        weight += kernel;
                    }

                    // Transposed write: temp at (y, x) holds the horizontal result for image pixel
                    // (x, y).
                    temp.SetPixel(y, x, value / weight);
                }
            }

            for (var x = 0; x < image.Width; ++x)
            {
                for (var y = 0; y < image.Height; ++y)
                {
                    var weight = 0.0f;
                    var value = 0.0f;

                    for (var ky2 = -ky; ky2 <= ky; ++ky2)
                    {
                        var tyk = y + ky2;
                        if (tyk < 0)
                            continue;
                        if (tyk >= image.Height)
                            break;

                        var kernel = kernelY[ky + ky2];
                        value += temp.GetPixel(tyk, x) * kernel;
                        weight += kernel;
                    }

                    // Example: with the {1,4,6,4,1} kernel fully inside the image, weight is 16 in
                    // each pass, so a flat input v comes out as v * factor.
                    dst.SetPixel(x, y, value * factor / weight);
                }
            }

            return dst;
        }

        /// <summary>
        /// Binomial 5-tap kernel summing to 16.
        /// </summary>
        private static float[] gaussian = { 1, 4, 6, 4, 1 };

        /// <summary>
        /// Outer product of the 5-tap kernel with itself, summing to 256. The pyramid functions
        /// read its weights through GetPixel.
        /// </summary>
        private static Image1F gaussian5x5 = new Image1F(5, 5,
            new float[] { 1, 4, 6, 4, 1, 4, 16, 24, 16, 4, 6, 24, 36, 24, 6, 4, 16, 24, 16, 4, 1, 4, 6, 4, 1 });

        /// <summary>
        /// Returns the shared instance, so any change to it affects every later pyramid call.
        /// </summary>
        public static Image1F Gaussian5x5 { get { return gaussian5x5; } }

        public static float[] Gaussian5 { get { return gaussian; } }

        /// <summary>
        /// Filters with Gaussian5x5 at every even source coordinate, dividing by the in-bounds
        /// weight, and stores the result at half that coordinate. The size rounds up: a 5 by 3
        /// image gives 3 by 2, with x = 0, 2, 4 mapped to 0, 1, 2.
        /// </summary>
        public static Image1F PyramidDown(Image1F image)
        {
            var result = new Image1F((image.Width + 1) / 2, (image.Height + 1) / 2);

            var kernel = Gaussian5x5;
            var k = (kernel.Width - 1) / 2;

            for (int y = 0, ty = 0; y < image.Height; y += 2, ++ty)
            {
                for (int x = 0, tx = 0; x < image.Width; x += 2, ++tx)
                {
                    var weight = 0.0f;
                    var value = 0.0f;

                    for (var ky = -k; ky <= k; ++ky)
                    {
                        var tky = y + ky;

                        if (tky < 0)
                            continue;
                        if (tky >= image.Height)
                            break;

                        for (var kx = -k; kx <= k; ++kx)
                        {
                            var tkx = x + kx;

                            if (tkx < 0)
                                continue;
                            if (tkx >= image.Width)
                                break;

                            var kernelValue = kernel.GetPixel(kx + k, ky + k);
                            value += image.GetPixel(tkx, tky) * kernelValue;
                            weight += kernelValue;
                        }
                    }

                    result.Pixels[ty * result.Width + tx] = value / weight;
                }
            }

            return result;
        }

        /// <summary>
        /// Doubles both dimensions; for example, 3 by 2 becomes 6 by 4.
        /// </summary>
        public static Image1F PyramidUp(Image1F image)
        {
            return PyramidUp(image, new Int32Size(image.Width * 2, image.Height * 2));
        }

        /// <summary>
        /// Places each source pixel at (2x, 2y) in a zero-filled result and leaves the other pixels
        /// at 0, then smooths with the binomial kernel. In each 1D pass only about half the taps
        /// hit a nonzero pixel, so the factor 4 restores the level. destinationSize must be at
        /// least 2 * size - 1 in each dimension. Passing an odd original size, such as 5 for a
        /// 3-pixel level, undoes PyramidDown's rounding up.
        /// </summary>
        public static Image1F PyramidUp(Image1F image, Int32Size destinationSize)
        {
            var result = new Image1F(destinationSize.Width, destinationSize.Height);

            for (var y = 0; y < image.Height; ++y)
            {
                for (var x = 0; x < image.Width; ++x)
                {
                    result.SetPixel(x * 2, y * 2, image.GetPixel(x, y));
                }
            }

            var gaussian = new float[] { 1, 4, 6, 4, 1 };
            return Convolve(result, gaussian, gaussian, 4);
        }

        /// <summary>
        /// Reduces only the region sourceRect. Source coordinates are halved both when checked
        /// against the destination size and when written, so destination must be at least half the
        /// source size.
        /// </summary>
        public static void PyramidDown(Image1F source, Image1F destination, Int32Rect sourceRect)
        {
            var kernel = Gaussian5x5;
            var k = (kernel.Width - 1) / 2;
            var sr = sourceRect.Right();
            var sb = sourceRect.Bottom();

            // Steps in twos from sourceRect.X and Y, writing each result to half its coordinate
            // rounded down. A rectangle starting on an odd coordinate such as 3 therefore writes
            // to pixel 1 from a filter centred on 3.
            for (var y = sourceRect.Y; y < sb; y += 2)
            {
                var ty = y;

                // ty is just y. Negative rows are skipped, and once half the row reaches the
                // destination height no later row can fit.
                if (ty < 0)
                    continue;
                if (ty / 2 >= destination.Height)
                    break;

                for (var x = sourceRect.X; x < sr; x += 2)
                {
                    var tx = x;

                    if (tx < 0)
                        continue;
                    if (tx / 2 >= destination.Width)
                        break;

                    var value = 0.0f;
                    var weight = 0.0f;

                    // Uses the same in-bounds normalisation as the whole-image PyramidDown, so
                    // both give equal values where they overlap, provided the rectangle starts on
                    // even coordinates.
                    for (var ky = -k; ky <= k; ++ky)
                    {
                        var tky = y + ky;

                        if (tky < 0)
                            continue;
                        if (tky >= source.Height)
                            break;

                        for (var kx = -k; kx <= k; ++kx)
                        {
                            var tkx = x + kx;

                            if (tkx < 0)
                                continue;
                            if (tkx >= source.Width)
                                break;

                            var kernelValue = kernel.GetPixel(kx + k, ky + k);
                            value += source.GetPixel(tkx, tky) * kernelValue;
                            weight += kernelValue;
                        }
                    }

                    destination.SetPixel(tx / 2, ty / 2, value / weight);
                }
            }
        }

        /// <summary>
        /// Computes only destinationRect of the upsampled image, without building the zero-filled
        /// intermediate. A tap at (tkx, tky) adds source pixel (tkx / 2, tky / 2) only when both
        /// coordinates are even, while every in-bounds tap adds to the weight.
        /// </summary>
        public static void PyramidUp(Image1F source, Image1F destination, Int32Rect destinationRect)
        {
            var destRight = destinationRect.Right();
            var destBottom = destinationRect.Bottom();

            var kernel = Gaussian5x5;
            var k = (kernel.Width - 1) / 2;

            for (var y = destinationRect.Y; y < destBottom; ++y)
            {
                for (var x = destinationRect.X; x < destRight; ++x)
                {
                    var value = 0.0f;
                    var weight = 0.0f;

                    for (var ky = -k; ky <= k; ++ky)
                    {
                        var tky = y + ky;

                        if (tky < 0)
                            continue;
                        // Taps are bounded by the destination image size, matching the
                        // zero-insertion upsample.
                        if (tky >= destination.Height)
                            break;

                        // Odd destination rows hold no source sample, so their taps add weight
                        // only.
                        var isEven = (tky % 2) == 0;

                        for (var kx = -k; kx <= k; ++kx)
                        {
                            var tkx = x + kx;

                            if (tkx < 0)
                                continue;
                            if (tkx >= destination.Width)
                                break;

                            var kernelValue = kernel.GetPixel(kx + k, ky + k);
                            if (isEven && ((tkx % 2) == 0))
                                value += source.GetPixel(tkx / 2, tky / 2) * kernelValue;
                            weight += kernelValue;
                        }
                    }

                    // Worked example on a flat source of value s, away from the edges. For even x
                    // and y the contributing taps are kernel offsets -2, 0 and 2 on each axis,
                    // weighing (1 + 6 + 1)² = 64 out of 256. For an odd coordinate the offsets ±1
                    // give 4 + 4 = 8, so every parity gives 64. The result is 64 * s * 4 / 256 =
                    // s.
                    destination.SetPixel(x, y, value * 4.0f / weight);
                }
            }
        }

        /// <summary>
        /// Width and height are fixed at construction.
        /// </summary>
        private int mWidth;

        private int mHeight;

        /// <summary>
        /// Row-major pixel storage, exposed through Pixels and, with the array constructor, shared
        /// with the caller's array.
        /// </summary>
        private float[] mPixels;

        /// <summary>
        /// Set by ComputeBasicStats; 0 until it runs.
        /// </summary>
        private float mMinimum;

        private float mMaximum;
    }
}
