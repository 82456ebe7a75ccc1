/*
 * Wraps raw pixel memory for WPF imaging. ImageData owns an unmanaged pixel buffer with an aligned
 * start address, and it can turn that buffer into a BitmapSource. WICBitmap and WICBitmapLock call
 * WIC through UnsafeNativeMethods to lock a region of an existing bitmap and expose its stride and
 * data pointer. ImageData computes its stride and total size once, in the constructor, and frees
 * the allocation on dispose. A lock is taken through WICBitmap.Lock or TryLock and keeps the
 * native lock handle until it is disposed, so pixel access through DataPointer has to happen
 * before that.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging {

    public class ImageData : DisposableObject {
        /// <summary>
        /// _buffer is the raw allocation and _alignedBuffer is the pointer handed out, _offset
        /// bytes into it; all sizes are fixed at construction.
        /// </summary>
        private IntPtr _buffer;
        private IntPtr _alignedBuffer;
        private int _width;
        private int _height;
        private int _stride;
        private int _padBytes;
        private PixelFormat _format;
        private int _alignment;
        private int _offset;
        private int _bufferSize;
        private int _allocSize;

        /// <summary>
        /// Allocates alignment - 1 extra bytes, so some address within the first alignment bytes is
        /// a multiple of alignment and the full _bufferSize still fits after it. An alignment of 0
        /// makes the modulo divide by zero.
        /// </summary>
        public ImageData(int pixelWidth, int pixelHeight, PixelFormat format, int padBytes, int alignment) {
            _width = pixelWidth;
            _height = pixelHeight;
            _format = format;
            _padBytes = padBytes;
            _stride = format.ComputeStride(pixelWidth, padBytes);
            _bufferSize = _stride * _height;
            _alignment = alignment;
            _allocSize = _bufferSize + alignment - 1;
            _buffer = Marshal.AllocHGlobal(_allocSize);
            // Example: alignment 16 and an address with remainder 5 give offset (16 - 5) % 16 =
            // 11. An already aligned address gives (16 - 0) % 16 = 0, so the outer modulo keeps
            // the offset below alignment.
            _offset = (alignment - (int)(_buffer.ToInt64() % alignment)) % alignment;
            _alignedBuffer = IntPtr.Add(_buffer, _offset);
        }

        /// <summary>
        /// Frees the original allocation rather than the aligned pointer, because FreeHGlobal needs
        /// the address that AllocHGlobal returned.
        /// </summary>
        protected override void DisposeUnmanagedResources() {
            Marshal.FreeHGlobal(_buffer);
        }

        /// <summary>
        /// Builds the image from the aligned buffer with the stored stride and size, so rows
        /// written through Buffer appear at the given resolution. The palette is passed through for
        /// indexed formats.
        /// </summary>
        public BitmapSource CreateBitmapSource(double dpiX = 96, double dpiY = 96, BitmapPalette palette = null) {
            ThrowIfDisposed();
            return BitmapSource.Create(_width, _height, dpiX, dpiY, _format, palette, _alignedBuffer, _bufferSize, _stride);
        }

        public int BufferSize { get { return _bufferSize; } }

        /// <summary>
        /// Only the aligned address is exposed. Writers must stay within BufferSize bytes and step
        /// Stride bytes from one row to the next.
        /// </summary>
        public IntPtr Buffer {
            get {
                ThrowIfDisposed();
                return _alignedBuffer;
            }
        }

        public int PixelWidth { get { return _width; } }
        public int PixelHeight { get { return _height; } }
        public PixelFormat Format { get { return _format; } }
        public int Stride { get { return _stride; } }
        public int Alignment { get { return _alignment; } }

        public Int32Rect Bounds {
            get { return new Int32Rect(0, 0, PixelWidth, PixelHeight); }
        }

        /// <summary>
        /// Goes through a BitmapSource of the current pixels and calls GetImageData over the full
        /// Bounds, passing this image's pad bytes and alignment for the new buffer.
        /// </summary>
        public ImageData Convert(PixelFormat destinationPixelFormat) {
            return this.CreateBitmapSource().GetImageData(this.Bounds, destinationPixelFormat, null, 0, 0, null, _padBytes, _alignment);
        }
    }

    /// <summary>
    /// Holds the handle taken from a BitmapSource so that regions of it can be locked for direct
    /// pixel access through WIC.
    /// </summary>
    public class WICBitmap : DisposableObject {
        private SafeHandle _handle;

        public WICBitmap(BitmapSource source) {
            if (source == null) throw new ArgumentNullException("source");
            _handle = source.SafeHandle();
        }

        public SafeHandle SafeHandle => _handle;
        /// <summary>
        /// Locks the whole bitmap: it reads the size from WIC and forwards a full rectangle to the
        /// overload below.
        /// </summary>
        public WICBitmapLock Lock(LockFlags flags) {
            uint w, h;
            UnsafeNativeMethods.WICBitmapSource.GetSize(_handle, out w, out h);
            return Lock(new Int32Rect(0, 0, (int)w, (int)h), flags);
        }
        public WICBitmapLock Lock(Int32Rect sourceRect, LockFlags flags) {
            SafeMILHandle handle;
            // Only an HRESULT of zero counts as success. TryLock applies the same test but reports
            // the result through its return value instead of throwing.
            var hResult = UnsafeNativeMethods.WICBitmap.Lock(_handle, ref sourceRect, flags, out handle);
            if (hResult != 0)
                throw new InvalidOperationException("Cannot lock source");
            return new WICBitmapLock(handle);
        }
        public bool TryLock(Int32Rect sourceRect, LockFlags flags, out WICBitmapLock bitmapLock) {
            SafeMILHandle handle;
            var hResult = UnsafeNativeMethods.WICBitmap.Lock(_handle, ref sourceRect, flags, out handle);
            if (hResult == 0) {
                bitmapLock = new WICBitmapLock(handle);
                return true;
            }
            bitmapLock = null;
            return false;
        }

        public bool TryLock(LockFlags flags, out WICBitmapLock bitmapLock) {
            uint w, h;
            UnsafeNativeMethods.WICBitmapSource.GetSize(_handle, out w, out h);
            return TryLock(new Int32Rect(0, 0, (int)w, (int)h), flags, out bitmapLock);
        }

        public void SetResolution(double dpiX, double dpiY) {
            UnsafeNativeMethods.WICBitmap.SetResolution(_handle, dpiX, dpiY);
        }

        protected override void DisposeUnmanagedResources() {
        }
    }

    public class WICBitmapLock : DisposableObject {
        private SafeMILHandle lockHandle;
        private uint stride;
        private uint bufferSize;
        private IntPtr dataPointer;
        private int errorCode;

        /// <summary>
        /// Reads the stride first and fetches the data pointer only if that succeeded, so errorCode
        /// holds the first failing HRESULT. When errorCode is non-zero, DataPointer and BufferSize
        /// keep their defaults, so callers check ErrorCode before using them.
        /// </summary>
        public WICBitmapLock(SafeMILHandle wicBitmapLockSafeHandle) {
            lockHandle = wicBitmapLockSafeHandle;
            errorCode = UnsafeNativeMethods.WICBitmapLock.GetStride(lockHandle, out stride);
            if (errorCode == 0)
                errorCode = UnsafeNativeMethods.WICBitmapLock.GetDataPointer(lockHandle, out bufferSize, out dataPointer);        
        }

        /// <summary>
        /// Closing the native lock handle ends this lock, and the pixel address from DataPointer
        /// belongs to it.
        /// </summary>
        protected override void DisposeUnmanagedResources() {
            lockHandle.Close();
            lockHandle.Dispose();
        }

        /// <summary>
        /// Each accessor throws once the object is disposed, so no value can be read after the lock
        /// is released.
        /// </summary>
        public int ErrorCode { get { ThrowIfDisposed(); return errorCode; } }
        public int Stride { get { ThrowIfDisposed(); return (int)stride; } }
        public int BufferSize { get { ThrowIfDisposed(); return (int)bufferSize; } }
        public IntPtr DataPointer { get { ThrowIfDisposed(); return dataPointer; } }
    }
}
