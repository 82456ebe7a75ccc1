/*
 * Base class for the dispose pattern. Dispose() and the finalizer both route to Dispose(bool),
 * which releases unmanaged resources on either path, but handles managed resources, the IsDisposed
 * flag and the Disposed event only on the explicit path. DisposeHelper disposes an object and
 * clears the caller's variable, or disposes a Lazy value only if it was created.
 */
using System;
using System.Runtime.ExceptionServices;

namespace Telranix.SolneVo.Imaging
{
    public abstract class DisposableObject : IDisposableEx
    {
        public event EventHandler Disposed;

        public bool IsDisposing
        {
            get { return _isDisposing; }
        }

        public bool IsDisposed
        {
            get { return _isDisposed; }
        }

        ~DisposableObject()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            try
            {
                // SuppressFinalize sits in finally so the finalizer is skipped even when disposal
                // throws.
                Dispose(true);
            }
            finally
            {
                GC.SuppressFinalize(this);
            }
        }

        bool _isDisposing;
        bool _isDisposed;

        /// <summary>
        /// After a completed explicit dispose this returns at once. The _isDisposing guard stops a
        /// Dispose(true) made from inside DisposeManagedResources from running it a second time.
        /// The finalizer path never sets IsDisposed or raises Disposed.
        /// </summary>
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
                    // Because this runs in finally, a throwing DisposeManagedResources still
                    // leaves the object marked disposed and still raises Disposed.
                    _isDisposing = false;
                    _isDisposed = true;
                    if (Disposed != null)
                    {
                        Disposed(this, EventArgs.Empty);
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
    }

    public static class DisposeHelper
    {

        public static void SafeDispose(ref object obj)
        {
            // Objects that are not IDisposable are left alone and the reference is kept.
            if (obj != null && obj is IDisposable)
            {
                ((IDisposable)obj).Dispose();
                obj = null;
            }
        }

        public static void SafeDispose<T>(ref T obj) where T : class, IDisposable
        {
            if (obj != null)
            {
                obj.Dispose();
                obj = null;
            }
        }

        public static void SafeDispose<T>(Lazy<T> obj) where T : class, IDisposable
        {
            // Checking IsValueCreated first means disposal never forces the value to be created.
            // The Lazy keeps returning the disposed instance afterward.
            if (obj.IsValueCreated)
            {
                obj.Value.Dispose();
            }
        }
    }
}
