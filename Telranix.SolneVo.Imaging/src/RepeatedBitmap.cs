using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Represents a <see cref="ChainedBitmap"/> that is tiled to repeat its content
    /// </summary>
    public class RepeatedBitmap : ChainedBitmap
    {
        #region Data Members

        /// <summary>
        /// The width of the repeated form of the <see cref="CustomBitmap"/>
        /// </summary>
        private int m_pixelWidth;

        /// <summary>
        /// The height of the repeated form of the <see cref="CustomBitmap"/>
        /// </summary>
        private int m_pixelHeight;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds a new instance of the <see cref="RepeatedBitmap"/> class
        /// </summary>
        protected RepeatedBitmap()
        {

        }

        /// <summary>
        /// Creates a new instance of the <see cref="RepeatedBitmap"/> class
        /// </summary>
        /// <param name="source">The source that is repeated</param>
        /// <param name="pixelWidth">The width of the resulting image</param>
        /// <param name="pixelHeight">The height of the resulting image</param>
        public RepeatedBitmap(BitmapSource source, int pixelWidth, int pixelHeight)
            : base(source)
        {
            m_pixelWidth = pixelWidth;
            m_pixelHeight = pixelHeight;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The requested rectangle is in repeated-image coordinates. Each copy of the source it
        /// touches is copied into the matching part of the buffer.
        /// </summary>
        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // A source with zero width or height makes the divisions below throw
            // DivideByZeroException.
            var sourceWidth = Source.PixelWidth;
            var sourceHeight = Source.PixelHeight;

            var brushLeft = sourceRect.X / sourceWidth;
            // Subtracting 1 keeps an edge on a copy boundary from adding an extra copy. For
            // example, a 100-wide source with X = 150 and width 100 gives copies 1 to 249 / 100 =
            // 2.
            var brushRight = (sourceRect.Right() - 1) / sourceWidth;
            var brushTop = sourceRect.Y / sourceHeight;
            var brushBottom = (sourceRect.Bottom() - 1) / sourceHeight;

            // This assumes a format with a whole number of bytes per pixel.
            var bytesPerPixel = Format.BytesPerPixel();

            for (int row = brushTop; row <= brushBottom; row++)
            {
                for (int col = brushLeft; col <= brushRight; col++)
                {
                    // get the brush tile rectangle
                    var top = col * sourceWidth;
                    var left = row * sourceHeight;
                    var tileRect = new Int32Rect(top, left, sourceWidth, sourceHeight);

                    // get the intersection between destination tile and the brush tile
                    var intersectionRect = sourceRect.Intersect(tileRect);

                    // get the intersection relative to the brush tile
                    var sourceTileRect = intersectionRect.Offset(-top, -left);

                    // compute the offser from the destination position
                    var offset = (intersectionRect.X - sourceRect.X) * bytesPerPixel + (intersectionRect.Y - sourceRect.Y) * stride;
                    // The size passed on shrinks by the offset, so the source's checks see only
                    // the buffer past that start.
                    Source.CopyPixels(sourceTileRect, IntPtr.Add(buffer, offset), bufferSize - offset, stride);
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the width of the resulting repeat
        /// </summary>
        public override int PixelWidth
        {
            get { return m_pixelWidth; }
        }

        /// <summary>
        /// Gets the height of the resulting repeat
        /// </summary>
        public override int PixelHeight
        {
            get { return m_pixelHeight; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a modifiable copy of this <see cref="RepeatedBitmap"/>
        /// </summary>
        public new RepeatedBitmap Clone()
        {
            return (RepeatedBitmap)base.Clone();
        }

        /// <summary>
        /// Creates a modifiable copy of this <see cref="RepeatedBitmap"/> using the current value
        /// of the bitmap as the data source
        /// </summary>
        /// <returns></returns>
        public new RepeatedBitmap CloneCurrentValue()
        {
            return (RepeatedBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// Copies a specific <see cref="CustomBitmap"/>
        /// </summary>
        /// <param name="sourceBitmap">The <see cref="CustomBitmap"/> to copy</param>
        /// <param name="useCurrentValue">Whether the current value of the source should be used</param>
        /// <param name="willBeFrozen">Whether the copy will be frozen</param>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            // The cast holds only when sourceBitmap is a RepeatedBitmap, as with copies made
            // through Clone.
            var source = (RepeatedBitmap)sourceBitmap;
            m_pixelWidth = source.m_pixelWidth;
            m_pixelHeight = source.m_pixelHeight;
        }

        #endregion
    }
}
