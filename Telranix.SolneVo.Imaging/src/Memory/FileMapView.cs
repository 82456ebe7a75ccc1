/*
 * Wraps a mapped view of a file mapping together with the offset and byte count it was mapped
 * with. MemoryMappedFile.MapView creates these objects. Disposing one releases the view handle,
 * independently of the mapping object.
 */
using System;
using Microsoft.Win32.SafeHandles;
using Telranix.SolneVo.Imaging.SafeHandles;

namespace Telranix.SolneVo.Imaging.Memory
{
    public sealed class FileMapView : IDisposable
    {
        private ulong _offset;

        private ulong _count;

        private SafeFileMapViewHandle _safeFileMapViewHandle;

        ~FileMapView()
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
                GC.SuppressFinalize(this);
            }
        }

        private void Dispose(bool disposing)
        {
            // Only explicit Dispose releases the handle. On finalization, the SafeHandle is left
            // to its own finalizer.
            if (disposing && SafeFileMapViewHandle != null)
            {
                SafeFileMapViewHandle.Dispose();
                // Clearing the handle makes a second Dispose do nothing.
                SafeFileMapViewHandle = null;
            }
        }

        internal FileMapView(SafeFileMapViewHandle handle, ulong offset, ulong count)
        {
            SafeFileMapViewHandle = handle;
            Offset = offset;
            Count = count;
        }

        /// <summary>
        /// The setters for Offset and Count only change the stored numbers. The mapped view stays
        /// as it was created.
        /// </summary>
        public ulong Offset
        {
            get
            {
                return _offset;
            }
            set
            {
                _offset = value;
            }
        }

        public ulong Count
        {
            get
            {
                return _count;
            }
            set
            {
                _count = value;
            }
        }

        public SafeFileMapViewHandle SafeFileMapViewHandle
        {
            get
            {
                return _safeFileMapViewHandle;
            }
            private set
            {
                _safeFileMapViewHandle = value;
            }
        }
    }
}
