using Telranix.SolneVo.Imaging.Helpers;
using Telranix.SolneVo.Imaging.Memory;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Pixel storage backed by an IBitmapBuffer. Writes go through the lock helper, which collects
    /// dirty rectangles and raises BitmapChanged.
    /// </summary>
    public class BufferedBitmap : CustomBitmap, ILockableBitmap
    {
        protected BufferedBitmap()
        {
            _lockHelper = new BitmapLockHelper();
        }

        protected IBitmapBuffer _buffer;
        protected int _pixelWidth;
        protected int _pixelHeight;
        protected double _dpiX;
        protected double _dpiY;
        protected PixelFormat _pixelFormat;
        protected BitmapPalette _palette;
        protected ImageMetadata _metadata;

        protected int _bytesPerPixel;
        protected bool _isDownloading;

        protected readonly int _memoryAlignment;
        protected readonly int _widthAlignment;
        protected readonly int _heightAlignment;

        private readonly BitmapLockHelper _lockHelper;

        /// <summary>
        /// Override to supply a different buffer type. This is called by the first constructor and
        /// on every InitializeFromSource, including re-initialization after a download completes.
        /// </summary>
        protected virtual IBitmapBuffer Allocate(int pixelWidth, int pixelHeight, int bytesPerPixel, int alignment, int widthAlignment, int heightAlignment)
            => new BitmapBuffer(pixelWidth, pixelHeight, bytesPerPixel, alignment);

        public BufferedBitmap(int pixelWidth, int pixelHeight, double dpiX, double dpiY, PixelFormat pixelFormat, BitmapPalette palette, int alignment = 16, int widthAlignment = 1, int heightAlignment = 1)
        {
            _lockHelper = new BitmapLockHelper();
            _pixelWidth = pixelWidth;
            _pixelHeight = pixelHeight;
            _dpiX = dpiX;
            _dpiY = dpiY;
            _pixelFormat = pixelFormat;
            _palette = palette;
            _metadata = null;

            // Rounds bits up to whole bytes. For example, Bgr24 gives (24 + 7) / 8 = 3 and Bgra32
            // gives 4.
            _bytesPerPixel = (_pixelFormat.BitsPerPixel + 7) / 8;
            _memoryAlignment = alignment;
            _widthAlignment = widthAlignment;
            _heightAlignment = heightAlignment;

            // Only whole-byte formats are kept. A 1 bpp format rounds up to 1 byte, but 1 != 8, so
            // it is rejected.
            if (_pixelFormat.BitsPerPixel != _bytesPerPixel * 8)
            {
                throw new ArgumentOutOfRangeException("format", "PixelFormat not supported"); // unsupported format
            }

            _buffer = Allocate(_pixelWidth, _pixelHeight, _bytesPerPixel, _memoryAlignment, _widthAlignment, _heightAlignment);
            
            // Forwards every change reported by the lock helper as BitmapChanged, with both the
            // individual and combined dirty rectangles.
            _lockHelper.Changed += (a, b) =>
            {
                if (BitmapChanged != null)
                {
                    BitmapChanged(this, new BitmapChangedEventArgs(_lockHelper.DirtyRects, _lockHelper.CombinedDirtyRect));
                }
            };
        }

        public BufferedBitmap(BitmapSource source, Int32Rect sourceRect, int alignment = 64, int widthAlignment = 1, int heightAlignment = 1, bool checkDownloaded = true)
        {
            _lockHelper = new BitmapLockHelper();

            if (checkDownloaded)
            {
                // Since one of the methods used here to copy pixels is CopyPixels, we must ensure that the source is already downloaded prior to that.
                bool isDownloading = false;
                // Reading IsDownloading can throw, and any failure is treated as "not
                // downloading".
                try
                {
                    isDownloading = source.IsDownloading;
                }
                catch (Exception)
                {
                    // do nothing, there or to many reasons to check
                }

                if (isDownloading)
                {
                    throw new ArgumentException("Cannot process a downloading BitmapSource. Object must be fully downloaded prior to method call.", "sourceImage");
                }
            }

            // These must be set before InitializeFromSource, because Allocate receives them there.
            _memoryAlignment = alignment;
            _widthAlignment = widthAlignment;
            _heightAlignment = heightAlignment;

            InitializeFromSource(source, sourceRect);

            _lockHelper.Changed += (a, b) =>
            {
                if (BitmapChanged != null)
                {
                    BitmapChanged(this, new BitmapChangedEventArgs(_lockHelper.DirtyRects, _lockHelper.CombinedDirtyRect));
                }
            };
        }

        protected override void DisposeManagedResources()
        {
            // _palette is a simple reference to source bitmap, no need to clean it.
            
            if (_buffer != null && _buffer is IDisposable)
            {
                (_buffer as IDisposable).Dispose();
            }

            base.DisposeManagedResources();
        }

        protected virtual void InitializeFromSource(BitmapSource source, Int32Rect sourceRect, bool copy = true)
        {
            // An empty rectangle means the whole source image.
            if (sourceRect.IsEmpty)
            {
                sourceRect = new Int32Rect(0, 0, source.PixelWidth, source.PixelHeight);
            }

            // The buffer is sized to the requested rectangle, not to the full source.
            _pixelWidth = sourceRect.Width;
            _pixelHeight = sourceRect.Height;
            _dpiX = source.DpiX;
            _dpiY = source.DpiY;
            _pixelFormat = source.Format;
            _palette = source.Palette;
            // As in the constructor, a throwing IsDownloading counts as not downloading.
            try
            {
                _isDownloading = source.IsDownloading;
            }
            catch (Exception)
            {
                _isDownloading = false;
            }
            _metadata = null;
            
            _bytesPerPixel = (_pixelFormat.BitsPerPixel + 7) / 8;
            if (_pixelFormat.BitsPerPixel != _bytesPerPixel * 8)
            {
                throw new ArgumentOutOfRangeException("format", "PixelFormat not supported"); // unsupported format
            }

            // This method also runs again from CopyCore and after a download completes, so the
            // previous buffer is released before a new one replaces it.
            if (_buffer != null && _buffer is IDisposable)
            {
                (_buffer as IDisposable).Dispose();
            }
            _buffer = Allocate(_pixelWidth, _pixelHeight, _bytesPerPixel, _memoryAlignment, _widthAlignment, _heightAlignment);
            
            if (_isDownloading)
            {
                // It is afterward downloaded by virtual method OnSourceDownloadCompleted from source.
                RegisterDownloadEventSource(source);
            }
            else if (copy) // This version should ideally be used if you know the bitmap is completely loaded.
            {
                // When copy is false, the newly allocated buffer is not filled from the source.
                source.CopyPixels(sourceRect, _buffer.Buffer, _buffer.BufferSize, _buffer.Stride);
            }
        }

        /// <summary>
        /// Only the metadata has freezable state here. Without metadata, freezing always succeeds.
        /// </summary>
        protected override bool FreezeCore(bool isChecking)
        {
            if (_metadata != null)
            {
                if (isChecking)
                    return _metadata.CanFreeze;

                _metadata.Freeze();
            }
            return true;
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            BufferedBitmap source = (BufferedBitmap)sourceBitmap;
            if (source._metadata != null)
            {
                if (useCurrentValue)
                {
                    if (willBeFrozen)
                        _metadata = (ImageMetadata)source._metadata.GetCurrentValueAsFrozen();
                    else
                        _metadata = (ImageMetadata)source._metadata.CloneCurrentValue();
                }
                else if (willBeFrozen)
                    _metadata = (ImageMetadata)source._metadata.GetAsFrozen();
                else
                    _metadata = source._metadata.Clone();
            }           

            // Pixels are always re-read from the whole source bitmap, whatever region it was built
            // from.
            InitializeFromSource(source, new Int32Rect(0, 0, source.PixelWidth, source.PixelHeight));
        }
        
        /// <summary>
        /// Reads a region out of this bitmap's own buffer. The start offset is X * BytesPerPixel +
        /// Y * Stride, and each row copies Width * BytesPerPixel bytes.
        /// </summary>
        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            BufferUtil.CopyPixelBuffer(buffer, bufferSize, stride, 0, this.Buffer, this.BufferSize, this.Stride, 
                sourceRect.X * this.BytesPerPixel + sourceRect.Y * this.Stride, sourceRect.Height, sourceRect.Width * this.BytesPerPixel);
        }
        
        protected override void OnSourceDownloadCompleted(object sender, EventArgs e)
        {
            BitmapSource bitmapinitial = (BitmapSource)sender;

            // A disposed bitmap no longer owns a usable buffer, so it is not re-initialized. The
            // base handler still runs.
            if (!IsDisposed)
            {
                // After download, the size comes from the full source bounds, not from the
                // rectangle first requested.
                InitializeFromSource(bitmapinitial, new Int32Rect(0, 0, bitmapinitial.PixelWidth, bitmapinitial.PixelHeight));
            }
            
            base.OnSourceDownloadCompleted(sender, e); // deal with source validation   
        }

        #region Public Properties

        public override bool IsDownloading => _isDownloading;

        public override int PixelWidth => _pixelWidth;

        public override int PixelHeight => _pixelHeight;

        public override double DpiX => _dpiX;

        public override double DpiY => _dpiY;

        public override PixelFormat Format => _pixelFormat;

        public override BitmapPalette Palette => _palette;

        /// <summary>
        /// Provides access to the buffer memory in order to perform low level memory manipulation.
        /// </summary>
        public virtual IntPtr Buffer => _buffer.Buffer;

        public int BufferSize => _buffer.BufferSize;

        /// <summary>
        /// Byte width of a pixel line inside the Buffer memory.
        /// </summary>
        public int Stride => _buffer.Stride;

        public int BytesPerPixel => _bytesPerPixel;

        public override ImageMetadata Metadata => _metadata;

        #endregion

        #region Public methods

        /// <summary>
        /// Makes an indepedent copy of this BufferedBitmap.
        /// </summary>
        /// <returns>An indepedent copy of this BufferedBitmap</returns>
        public new BufferedBitmap Clone()
        {
            return (BufferedBitmap)base.Clone();
        }

        /// <summary>
        /// Makes an indepedent copy of this BufferedBitmap. Copies current values of properties.
        /// </summary>
        /// <returns>An indepedent copy of this BufferedBitmap with current values copied</returns>
        public new BufferedBitmap CloneCurrentValue()
        {
            return (BufferedBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// Copies sourceRect of a bitmap of the same pixel format into the BufferedBitmap at
        /// destinationX, destinationY.
        /// </summary>
        public void WritePixels(Int32Rect sourceRect, BitmapSource source, int destinationX, int destinationY)
        {
            Lock();

            int offset = destinationX * _bytesPerPixel + destinationY * Stride;
            source.CopyPixels(sourceRect, Buffer + offset, BufferSize - offset, Stride);

            AddDirtyRect(new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height));

            Unlock();
        }

        /// <summary>
        /// Copies a memory buffer into the BufferedBitmap.
        /// </summary>
        /// <param name="sourceRect">The rectangle of the source data to copy.</param>
        /// <param name="sourceBuffer">Pointer to a buffer to copy pixel values from.</param>
        /// <param name="sourceBufferSize">The size, in bytes, of sourceBuffer.</param>
        /// <param name="sourceBufferStride">The stride, or number of bytes per pixel row, of the source pixel data.</param>
        /// <param name="destinationX">The x offset to start writing to.</param>
        /// <param name="destinationY">The y offset to start writing to.</param>
        /// <exception cref="ArgumentNullException">sourceBuffer is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException">destinationX,destinationY does not fit inside the BufferedBitmap or sourceRect does not fit inside the source.</exception>
        public void WritePixels(Int32Rect sourceRect, IntPtr sourceBuffer, int sourceBufferSize, int sourceBufferStride, int destinationX, int destinationY)
        {
            Lock();
            
            // Byte offset of the destination's top-left pixel. For example, x = 10, y = 2, 4 bytes
            // per pixel and stride 1024 give 40 + 2048 = 2088.
            int offset = destinationX * _bytesPerPixel + destinationY * Stride;
            BufferUtil.CopyPixelBuffer(
                Buffer, BufferSize, Stride, offset, 
                sourceBuffer, sourceBufferSize, sourceBufferStride, sourceRect.X * _bytesPerPixel + sourceRect.Y * sourceBufferStride, sourceRect.Height, sourceRect.Width * _bytesPerPixel);
            
            // The dirty area is in destination coordinates, using the source rectangle's size.
            AddDirtyRect(new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height));

            // The dirty rect is added before unlocking, so it is part of the change the helper
            // reports.
            Unlock();   
        }

        #endregion

        #region ILockableBitmap

        public void Lock()
        {
            _lockHelper.Lock();
        }

        public void Unlock()
        {
            _lockHelper.Unlock();
        }

        public void AddDirtyRect(Int32Rect dirtyRect)
        {
            _lockHelper.AddDirtyRect(dirtyRect);
        }

        public event BitmapChangedEventHandler BitmapChanged;

        #endregion
    }
}
