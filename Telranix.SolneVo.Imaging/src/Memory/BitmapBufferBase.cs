/*
 * Base class for bitmap memory buffers that record a start pointer, a byte size and a row stride,
 * set once by a derived constructor through Initialize. Disposal is split into two virtual phases.
 * The unmanaged phase runs on both explicit Dispose and finalization. The managed phase runs only
 * on explicit Dispose, which then marks the object disposed and raises Disposed.
 */
using System;
using Telranix.SolneVo.Imaging.Internal;

namespace Telranix.SolneVo.Imaging.Memory
{
    public class BitmapBufferBase : IBitmapBuffer, IDisposable
    {
        private IntPtr _buffer;

        private int _bufferSize;

        private int _stride;

        private MemoryManager _memoryManager;

        internal MemoryManager Manager
        {
            get
            {
                return _memoryManager;
            }
            set
            {
                _memoryManager = value;
            }
        }

        public event EventHandler Disposed;

        /// <summary>
        /// The finalizer only reaches the unmanaged phase. Managed members may already have been
        /// finalized by then.
        /// </summary>
        ~BitmapBufferBase()
        {
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            try
            {
                Dispose(disposing: true);
            }
            finally
            {
                // Sits in finally so finalization is suppressed even when a cleanup override
                // throws.
                GC.SuppressFinalize(this);
            }
        }

        private void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }
            // Unmanaged cleanup runs before managed cleanup, and on both paths.
            DisposeUnmanagedResources();
            // IsDisposing blocks a nested Dispose from a managed-cleanup override from running the
            // managed phase a second time.
            if (disposing && !IsDisposing)
            {
                IsDisposing = true;
                try
                {
                    DisposeManagedResources();
                }
                finally
                {
                    IsDisposing = false;
                    // Set in finally, so a throwing override still leaves the object marked
                    // disposed. Disposed subscribers then see IsDisposed already true.
                    IsDisposed = true;
                    if (this.Disposed != null)
                    {
                        this.Disposed(this, EventArgs.Empty);
                    }
                }
            }
        }

        protected virtual void DisposeUnmanagedResources()
        {
        }

        protected virtual void DisposeManagedResources()
        {
        }

        protected void ThrowIfDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        protected void ThrowIfDisposed(string message)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name, message);
            }
        }

        public bool IsDisposing
        {
            get;
            private set;
        }

        public bool IsDisposed
        {
            get;
            private set;
        }

        protected BitmapBufferBase()
        {
        }

        public virtual IntPtr Buffer
        {
            get
            {
                return _buffer;
            }
        }

        public virtual int BufferSize
        {
            get
            {
                return _bufferSize;
            }
        }

        public virtual int Stride
        {
            get
            {
                return _stride;
            }
        }

        /// <summary>
        /// Rejects a null pointer and any size or stride below 1, leaving the fields unchanged when
        /// it throws.
        /// </summary>
        protected void Initialize(IntPtr buffer, int bufferSize, int stride)
        {
            if (buffer == IntPtr.Zero)
            {
                throw new ArgumentNullException("buffer");
            }
            if (bufferSize < 1)
            {
                throw new ArgumentOutOfRangeException("bufferSize", Resource.STRING_OUT_OF_RANGE_ERROR_GREATER_THAN_ZERO);
            }
            if (stride < 1)
            {
                throw new ArgumentOutOfRangeException("stride", Resource.STRING_OUT_OF_RANGE_ERROR_GREATER_THAN_ZERO);
            }
            _buffer = buffer;
            _bufferSize = bufferSize;
            _stride = stride;
        }
    }
}
