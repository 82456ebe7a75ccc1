/*
 * Presents unmanaged pixel memory as a bitmap source without copying it: either a pointer and
 * stride given by the caller, or a WriteableBitmap's back buffer. The caller keeps ownership of
 * that memory, and it must stay valid while pixels are read from here. CopyPixelsCore and BufferAt
 * both address a pixel as buffer + y·stride + x·bytesPerPixel.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public partial class ExternalBufferedBitmap : CustomBitmap, IBufferedBitmap
    {
        protected int _pixelWidth;
        protected int _pixelHeight;
        protected IntPtr _buffer;
        protected int _stride;
        protected double _dpiX = 96;
        protected double _dpiY = 96;
        protected PixelFormat _pixelFormat;
        protected ImageMetadata _metadata;

        protected bool _isDownloading = false;

        public ExternalBufferedBitmap(int pixelWidth, int pixelHeight, PixelFormat pixelFormat, IntPtr buffer, int stride)
        {
            _pixelWidth = pixelWidth;
            _pixelHeight = pixelHeight;
            _pixelFormat = pixelFormat;
            _buffer = buffer;
            _stride = stride;
        }

        public ExternalBufferedBitmap(WriteableBitmap wb)
        {
            _pixelWidth = wb.PixelWidth;
            _pixelHeight = wb.PixelHeight;
            _pixelFormat = wb.Format;
            // Only the back buffer's address is stored, so reads see whatever the WriteableBitmap
            // holds at that moment.
            _buffer = wb.BackBuffer;
            _stride = wb.BackBufferStride;
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // The IPP copy is a single-channel byte copy, so the rectangle is moved to the origin
            // and its width counted in bytes. A Bgra32 rect (10,5,20,3) becomes (0,0,80,3) and is
            // read from buffer + 5·stride + 40.
            Int32Rect destRect = sourceRect.OffsetTo(0, 0);
            destRect.Width *= this.Format.BytesPerPixel();
            IPP.Copy_8u_C1R(this.BufferAt(sourceRect.X, sourceRect.Y), _stride, buffer, stride, destRect);
        }

        public IntPtr Buffer
        {
            get { return _buffer; }
        }

        /// <summary>
        /// Address of pixel (x, y) in the wrapped memory.
        /// </summary>
        public IntPtr BufferAt(int x, int y)
        {
            return _buffer + y * _stride + x * _pixelFormat.BytesPerPixel();
        }

        public int Stride
        {
            get { return _stride; }
        }

        public int BufferSize
        {
            // Counts whole rows including any stride padding; a stride of 400 and 100 rows gives
            // 40000 bytes.
            get { return _stride * _pixelHeight; }
        }

        public override bool IsDownloading
        {
            get { return false; }
        }

        public override int PixelWidth
        {
            get { return _pixelWidth; }
        }

        public override int PixelHeight
        {
            get { return _pixelHeight; }
        }

        public override double DpiX
        {
            get { return _dpiX; }
        }

        public override double DpiY
        {
            get { return _dpiY; }
        }

        /// <summary>
        /// Both axes start at 96 dpi until changed through these setters.
        /// </summary>
        public void SetDpi(double dpi)
        {
            _dpiX = _dpiY = dpi;
        }

        public void SetDpi(double dpiX, double dpiY)
        {
            _dpiX = dpiX;
            _dpiY = dpiY;
        }

        public override PixelFormat Format
        {
            get { return _pixelFormat; }
        }

        public override BitmapPalette Palette
        {
            get { return null; }
        }
    }
}
