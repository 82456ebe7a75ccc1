using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Diagnostics.CodeAnalysis;
using Telranix.SolneVo.Imaging.Memory;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Bitmap that represent a sub part of an already allocated memory pixel buffer (source bitmap).
    /// A BitmapView cannot be instanciated outside of SolneVo context because source bitmaps allocate memory pixel buffer with an aligned memory allocation
    /// that is not (currently) supported outside of SolneVo.
    /// </summary>
    public class BitmapView : CustomBitmap
    {
        #region Fields
        //Fields that contains the view
        private IntPtr m_buffer;
        /// <summary>
        /// Bytes between rows in the shared buffer, which may be larger than the view width times
        /// the pixel size.
        /// </summary>
        private int m_stride;
        private int m_pixelWidth;
        private int m_pixelHeight;
        private double m_dpiX;
        private double m_dpiY;
        private BitmapPalette m_palette;
        private PixelFormat m_format;
        /// <summary>
        /// Bounds the copies from m_buffer. The view keeps only the pointer and does not own or
        /// free that memory.
        /// </summary>
        private int m_bufferSize;
        #endregion
       

        /// <summary>
        /// Create a BitmapView object with the given information
        /// </summary>
        /// <param name="pixelWidth">Width of the view</param>
        /// <param name="pixelHeight">Height of the view</param>
        /// <param name="pixelFormat">Format of the bitmap matching buffer content</param>
        /// <param name="palette">Palette for indexed bitmap</param>
        /// <param name="buffer">Memory buffer that contains the view</param>
        /// <param name="bufferSize">Size of the buffer that contains the view</param>
        /// <param name="stride">Stride of the view (number of bytes between two rows of the view)</param>
        public BitmapView(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat, BitmapPalette palette, IntPtr buffer, int bufferSize, int stride)
            : base()
        {
            // Stores the arguments as they are. No checks are made against the buffer size or the
            // stride.
            m_pixelWidth = pixelWidth;
            m_pixelHeight = pixelHeight;
            m_dpiX = dpiX;
            m_dpiY = dpiY;
            m_format = pixelFormat;
            m_palette = palette;
            m_buffer = buffer;
            m_stride = stride;
            m_bufferSize = bufferSize;
        }

        #region Public Properties
        /// <summary>
        /// Memory buffer containing the bitmap view pixels
        /// </summary>
        public IntPtr Buffer
        {
            get { return m_buffer; }
        }
      
        /// <summary>
        /// Bitmap view memory pixel buffer size in bytes
        /// </summary>
        public int BufferSize
        {
            get { return m_bufferSize; }
        }

        /// <summary>
        /// Bitmap view stride
        /// </summary>
        public int Stride
        {
            get { return m_stride; }
        }
        #endregion

        #region Public CustomBitmap Overriden properties



       /// <summary>
       /// Width of the bitmap view
       /// </summary>
        public override int PixelWidth
        {
            get { return m_pixelWidth; }
        }


       /// <summary>
       /// Height of the bitmap view
       /// </summary>
        public override int PixelHeight
        {
            get { return m_pixelHeight; }
        }

        /// <summary>
        /// DpiX of the bitmap view
        /// </summary>
        public override double DpiX
        {
            get { return m_dpiX; }
        }

        /// <summary>
        /// DpiY of the bitmap view
        /// </summary>
        public override double DpiY
        {
            get { return m_dpiY; }
        }


        /// <summary>
        /// Pixel format of the bitmap view
        /// </summary>
        public override PixelFormat Format
        {
            get { return m_format; }
        }

        /// <summary>
        /// Palette of the bitmap view
        /// </summary>
        public override BitmapPalette Palette
        {
            get { return m_palette; }
        }
        #endregion

        #region Public BitmapSource Overriden events


         /// <summary>
        /// Clone bitmap
        /// </summary>
        public new BitmapView Clone()
        {
            // Returns the base clone cast to this type. It points at the same pixel memory, not a
            // copy of it.
            return (BitmapView)base.Clone();
        }

        public new BitmapView CloneCurrentValue()
        {
            return (BitmapView)base.CloneCurrentValue();
        }

        /// <summary>
        /// Get the bitmap pixels given a source rectangle, memory buffer, buffer size and stride
        /// </summary>
        /// <param name="sourceRect">Source rectangle in the bitmap</param>
        /// <param name="buffer">Destination buffer to fill with pixels</param>
        /// <param name="bufferSize">Destination buffer size</param>
        /// <param name="stride">Destination stride</param>
        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // Used to turn pixel coordinates and widths into byte offsets and byte lengths.
            int nbBytesPerPixel = m_format.BytesPerPixel();

            //Direct copy
            BufferUtil.CopyPixelBuffer(buffer, bufferSize, stride, 0,
                                        m_buffer, m_bufferSize, m_stride, (sourceRect.X * nbBytesPerPixel) + (sourceRect.Y * m_stride),
                                        sourceRect.Height, sourceRect.Width * nbBytesPerPixel);
        }
        #endregion

    }
}
