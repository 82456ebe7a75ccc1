/*
 * Wraps an FFTW-allocated buffer as a width×height grid of single-precision floats, 4 bytes per
 * pixel, with no row padding. Pixels enter through Write and leave through Copy into a
 * WriteableBitmap. In between, loops walk the buffer as one run of Width·Height floats to clear,
 * scale, sum or find extremes, or to combine two images element by element. FFT hands the image,
 * with a lock object, to fftwImageFFT.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public partial class fftwImage : fftwBuffer
    {
        #region Constructors

        /// <summary>
        /// Allocates width·height·4 bytes; for example, 640×480 gives 1,228,800 bytes.
        /// </summary>
        public fftwImage(int width, int height)
            : base(width * height * 4)
        {
            this.Width  = width;
            this.Height = height;
        }

        /// <summary>
        /// Allocates as above, then passes the raw buffer and its stride to Write.
        /// </summary>
        public fftwImage(int width, int height, IntPtr buffer, int stride) 
            : base(width * height * 4)
        {
            this.Width  = width;
            this.Height = height;

            this.Write(buffer, stride);
        }
        #endregion

        #region Methods

        #region M:MinMax

        public unsafe void MinMax(out float min, out float max)
        {
            // Because max starts at 0 and min at 1, the reported max is never below 0 and the
            // reported min never above 1, even when every value lies outside that range.
            max = 0.0f;
            min = 1.0f;

            float* pFrom = this.Buffer;

            for (int i = 0; i < Width * Height; i++)
            {
                max = Math.Max(max,   *pFrom);
                min = Math.Min(min, *pFrom++);
            }
        }

        #endregion

        #region M:Write

        public void Write(BitmapSource src)
        {
            // Requests the source's top-left Width×Height block with a packed stride of Width·4,
            // so the source must supply 4 bytes per pixel over at least that area.
            src.CopyPixels(new Int32Rect(0, 0, Width, Height), this.DangerousGetHandle(), Width * 4 * Height, Width * 4);
        }
        #endregion

        #region M:Copy

        public void Copy(WriteableBitmap dst)
        {
            // The destination's own size sets the rect, while this image's width sets the stride
            // and buffer size.
            dst.WritePixels(
                new Int32Rect(0, 0, dst.PixelWidth, dst.PixelHeight),
                this.DangerousGetHandle(),
                this.Width * 4 * this.Height,
                this.Width * 4, 0, 0);
        }

        #endregion

        #region M:FFT

        public fftwImageFFT FFT(object syncObject)
        {
            // The lock object is passed to the fftwImageFFT constructor together with this image.
            return new fftwImageFFT(this, syncObject);
        }

        #endregion

        #endregion

        #region Properties

        #region P:Width

        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }

        #endregion

        #region P:Height

        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }

        #endregion

        #region P:Buffer

        public unsafe float* Buffer
        {
            get { return (float*)this.DangerousGetHandle(); }
        }

        #endregion

        #endregion

        #region Methods

        #region M:Clear

        public unsafe void Clear(float fillValue)
        {
            float* pFrom = this.Buffer;

            int l = this.Width * this.Height;

            while (l-- > 0)
                *pFrom++ = fillValue;
        }
        #endregion

        #region M:GetOffset

        public int GetOffset(int x, int y)
        {
            // Returns a byte offset, not a float index. For (x=3, y=2) in a 10-wide image: 2·10·4
            // + 3·4 = 92.
            return ((y * Width) * 4) + (x * 4);
        }
        #endregion

        #region M:GetEnergy

        public unsafe float GetEnergy()
        {
            // Every pixel is summed into a single-precision float.
            float sum = 0;
            float* pFrom = this.Buffer;

            int l = this.Width * this.Height;

            while (l-- > 0)
                sum += *pFrom++;

            return sum;
        }
        #endregion

        #region M:Scale

        public unsafe void Scale(float scale)
        {
            float* pFrom = this.Buffer;

            int l = this.Width * this.Height;

            while (l-- > 0)
                *pFrom++ *= scale;
        }
        #endregion

        #region M:FromDivide

        public unsafe void FromDivide(fftwImage image1, fftwImage image2, float fallbackValue)
        {
            float* pTo   = this.Buffer;
            float* pFrom1 = image1.Buffer;
            float* pFrom2 = image2.Buffer;

            // The count comes from this image, so image1 and image2 are read for the same number
            // of floats and must be at least as large.
            int l = this.Width * this.Height;

            while (l-- > 0)
            {
                // A divisor below 1e-5 in magnitude yields fallbackValue instead of a huge or
                // infinite quotient; for example, 0.5 / 0.000001 gives fallbackValue. Both source
                // pointers still advance so that the pixels stay aligned.
                if (Math.Abs(*pFrom2) < 1e-5)
                {
                    *pTo++ = fallbackValue;
                    ++pFrom1;
                    ++pFrom2;
                }
                else
                {
                    *pTo++ = *pFrom1++ / *pFrom2++;
                }
            }
        }

        #endregion

        #region M:FromMultiply

        public unsafe void FromMultiply(fftwImage image1, fftwImage image2)
        {
            float* pTo    = this.Buffer;
            float* pFrom1 = image1.Buffer;
            float* pFrom2 = image2.Buffer;

            // As in FromDivide, both inputs must hold at least this image's Width·Height floats.
            int l = this.Width * this.Height;

            while (l-- > 0)
                *pTo++ = *pFrom1++ * *pFrom2++;
        }
        #endregion

        #endregion

        #region Fields

        private int _width;
        private int _height;

        #endregion
    }
}
