using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Base of the library's own BitmapSource classes. Every CopyPixels overload is checked by
    /// CheckCopyPixels and served by CopyPixelsCore; clones are made by creating a new instance of
    /// the same type and handing it to CopyCore; resources are released through the
    /// DisposeManagedResources/DisposeUnmanagedResources pattern.
    /// </summary>
    public abstract class CustomBitmap : BitmapSource, IDisposableEx
    {
        protected CustomBitmap()
        {
        }

        ~CustomBitmap()
        {
            Dispose(false);
        }

        #region CopyPixels

        public override void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // An empty rect means the whole image, as for any BitmapSource.
            if (sourceRect.IsEmpty)
            {
                sourceRect = new Int32Rect(0, 0, PixelWidth, PixelHeight);
            }

            CheckCopyPixels(sourceRect, buffer, bufferSize, stride);
            CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        }

        public override void CopyPixels(Int32Rect sourceRect, Array pixels, int stride, int offset)
        {
            if (pixels == null)
            {
                throw new ArgumentNullException("pixels");
            }

            if (pixels.Rank != 1)
            {
                throw new ArgumentException("Only single-dimensional arrays are supported.", "pixels");
            }

            if (offset < 0 || offset > pixels.Length)
            {
                throw new ArgumentOutOfRangeException("offset");
            }

            // The offset counts array elements, so the buffer starts offset elements into the
            // pinned array and its size is what is left of the array in bytes.
            int elementSize = Marshal.SizeOf(pixels.GetType().GetElementType());
            int bufferSize = checked(elementSize * (pixels.Length - offset));

            GCHandle handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            try
            {
                IntPtr buffer = new IntPtr(handle.AddrOfPinnedObject().ToInt64() + (long)offset * elementSize);
                CopyPixels(sourceRect, buffer, bufferSize, stride);
            }
            finally
            {
                handle.Free();
            }
        }

        public override void CopyPixels(Array pixels, int stride, int offset)
        {
            CopyPixels(Int32Rect.Empty, pixels, stride, offset);
        }

        /// <summary>
        /// Validates a pixel request before CopyPixelsCore runs: the rect must lie inside the
        /// image, and the buffer must hold the rect's rows at the given stride.
        /// </summary>
        protected virtual void CheckCopyPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            if (buffer == IntPtr.Zero)
            {
                throw new ArgumentNullException("buffer");
            }

            if (sourceRect.X < 0 || sourceRect.Y < 0 || sourceRect.Width < 0 || sourceRect.Height < 0
                || sourceRect.X + sourceRect.Width > PixelWidth || sourceRect.Y + sourceRect.Height > PixelHeight)
            {
                throw new ArgumentOutOfRangeException("sourceRect");
            }

            if (stride <= 0)
            {
                throw new ArgumentOutOfRangeException("stride");
            }

            var minimumStride = checked(sourceRect.Width * Format.BitsPerPixel + 7) / 8;
            if (stride < minimumStride)
            {
                throw new ArgumentOutOfRangeException("stride", $"Stride must be at least {minimumStride}.");
            }

            if (sourceRect.Height > 0)
            {
                var minimumBufferSize = checked(stride * (sourceRect.Height - 1) + minimumStride);
                if (bufferSize < minimumBufferSize)
                {
                    throw new ArgumentOutOfRangeException("bufferSize", $"Buffer size must be at least {minimumBufferSize}.");
                }
            }
        }

        /// <summary>
        /// Writes the pixels of sourceRect to buffer, the first pixel of the rect at the start of
        /// the buffer. A class that does not override it leaves the buffer untouched.
        /// </summary>
        protected virtual void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
        }

        /// <summary>
        /// The whole image: (0, 0, PixelWidth, PixelHeight).
        /// </summary>
        public Int32Rect Bounds()
        {
            return new Int32Rect(0, 0, PixelWidth, PixelHeight);
        }

        #endregion

        #region Freezable

        /// <summary>
        /// Derived classes keep a parameterless constructor (often protected) for this.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType(), true);
        }

        protected override void CloneCore(Freezable sourceFreezable)
        {
            base.CloneCore(sourceFreezable);
            CopyCore((CustomBitmap)sourceFreezable, false, false);
        }

        protected override void CloneCurrentValueCore(Freezable sourceFreezable)
        {
            base.CloneCurrentValueCore(sourceFreezable);
            CopyCore((CustomBitmap)sourceFreezable, true, false);
        }

        protected override void GetAsFrozenCore(Freezable sourceFreezable)
        {
            base.GetAsFrozenCore(sourceFreezable);
            CopyCore((CustomBitmap)sourceFreezable, false, true);
        }

        protected override void GetCurrentValueAsFrozenCore(Freezable sourceFreezable)
        {
            base.GetCurrentValueAsFrozenCore(sourceFreezable);
            CopyCore((CustomBitmap)sourceFreezable, true, true);
        }

        /// <summary>
        /// Copies the fields of sourceBitmap into this new instance; called for every kind of
        /// clone.
        /// </summary>
        protected virtual void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
        }

        public new CustomBitmap Clone()
        {
            return (CustomBitmap)base.Clone();
        }

        public new CustomBitmap CloneCurrentValue()
        {
            return (CustomBitmap)base.CloneCurrentValue();
        }

        #endregion

        #region Download

        private BitmapSource _downloadSource;
        private EventHandler _downloadCompleted;
        private EventHandler<ExceptionEventArgs> _downloadFailed;

        public override event EventHandler DownloadCompleted
        {
            add { _downloadCompleted += value; }
            remove { _downloadCompleted -= value; }
        }

        public override event EventHandler<ExceptionEventArgs> DownloadFailed
        {
            add { _downloadFailed += value; }
            remove { _downloadFailed -= value; }
        }

        /// <summary>
        /// Listens to a source that is still downloading; OnSourceDownloadCompleted runs when it
        /// is done.
        /// </summary>
        protected void RegisterDownloadEventSource(BitmapSource source)
        {
            UnregisterDownloadEventSource();

            _downloadSource = source;
            source.DownloadCompleted += OnSourceDownloadCompleted;
            source.DownloadFailed += OnSourceDownloadFailed;
        }

        private void UnregisterDownloadEventSource()
        {
            if (_downloadSource != null)
            {
                _downloadSource.DownloadCompleted -= OnSourceDownloadCompleted;
                _downloadSource.DownloadFailed -= OnSourceDownloadFailed;
                _downloadSource = null;
            }
        }

        /// <summary>
        /// Stops listening to the source and raises this bitmap's own DownloadCompleted.
        /// </summary>
        protected virtual void OnSourceDownloadCompleted(object sender, EventArgs e)
        {
            UnregisterDownloadEventSource();
            _downloadCompleted?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnSourceDownloadFailed(object sender, ExceptionEventArgs e)
        {
            UnregisterDownloadEventSource();
            _downloadFailed?.Invoke(this, e);
        }

        #endregion

        #region Dispose

        public event EventHandler Disposed;

        public bool IsDisposing
        {
            get { return _isDisposing; }
        }

        public bool IsDisposed
        {
            get { return _isDisposed; }
        }

        bool _isDisposing;
        bool _isDisposed;

        public void Dispose()
        {
            try
            {
                Dispose(true);
            }
            finally
            {
                GC.SuppressFinalize(this);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            DisposeUnmanagedResources();

            if (disposing && !_isDisposing)
            {
                _isDisposing = true;
                try
                {
                    DisposeManagedResources();
                }
                finally
                {
                    _isDisposing = false;
                    _isDisposed = true;
                    Disposed?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        protected virtual void DisposeUnmanagedResources()
        {
        }

        protected virtual void DisposeManagedResources()
        {
            UnregisterDownloadEventSource();
        }

        protected void ThrowIfDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        #endregion
    }
}
