using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Provides a specialized converter that adds borders to the source
    /// </summary>
    public class BorderedBitmap : ChainedBitmap
    {
        #region Data Members

        /// <summary>
        /// The channel values that are used as the value of the border
        /// </summary>
        private readonly float[] m_borderValue;

        /// <summary>
        /// The <see cref="IppiBorderType"/> that determines how the border will be painted
        /// </summary>
        private IppiBorderType m_borderType;

        #endregion

        #region Constructors

        public BorderedBitmap(BitmapSource source, IppiBorderType borderType)
            : base(source)
        {
            // Four channel values start at zero. BorderValue returns this same array, so callers
            // set the border by writing into it.
            m_borderValue = new float[4];
            m_borderType = borderType;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the value of the border
        /// </summary>
        public float[] BorderValue
        {
            get { return m_borderValue; }
        }

        #endregion

        #region Overrides

        protected override void CheckCopyPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // A null destination pointer is rejected before any size arithmetic is done.
            if (buffer == IntPtr.Zero)
            {
                throw new ArgumentNullException("buffer");
            }

            // check the parameter validity
            if (stride <= 0)
            {
                throw new ArgumentOutOfRangeException("stride", SolneVo.Resources.ImageMustHaveAtLeast1Pixel);
            }

            if (stride < 1)
            {
                throw new ArgumentOutOfRangeException("stride", SolneVo.Resources.ImageMustHaveAtLeast1Pixel);
            }

            // Rounds the bits of one row up to whole bytes. For example, a width of 3 at 24 bpp
            // gives (72 + 7) / 8 = 9. The checked context throws OverflowException instead of
            // wrapping.
            var minimumStride = checked(sourceRect.Width * Format.BitsPerPixel + 7) / 8;
            if (stride < minimumStride)
            {
                throw new ArgumentOutOfRangeException("stride", string.Format(SolneVo.Resources.StrideLessThanMinimalStride, minimumStride));
            }

            // The last row only needs minimumStride bytes, not a full stride. For example, stride
            // 12, height 4 and minimum 9 give 12 * 3 + 9 = 45.
            var minimumBufferSize = checked(stride * (sourceRect.Height - 1) + minimumStride);
            if (bufferSize < minimumBufferSize)
            {
                throw new ArgumentOutOfRangeException("bufferSize", string.Format(SolneVo.Resources.StrideLessThanMinimalStride, minimumBufferSize));
            }
        }

        #endregion
    }
}
