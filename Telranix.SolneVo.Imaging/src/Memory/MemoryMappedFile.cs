/*
 * Wraps a Windows file-mapping handle. Create makes a read-write mapping backed by the paging
 * file. MapView maps views at granularity-aligned offsets, each returned as a FileMapView that
 * owns its own view handle. Native failures become IOException wrapping the exception built from
 * the last Win32 error.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Telranix.SolneVo.Imaging.Internal;
using Telranix.SolneVo.Imaging.SafeHandles;

namespace Telranix.SolneVo.Imaging.Memory
{
    public sealed class MemoryMappedFile : IDisposable
    {
        private SafeFileMappingHandle _safeFileMappingHandle;

        private bool _isReadOnly;

        ~MemoryMappedFile()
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

        /// <summary>
        /// Disposing the mapping does not touch views already handed out. Each FileMapView releases
        /// its own handle.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && SafeFileMappingHandle != null)
            {
                SafeFileMappingHandle.Dispose();
                SafeFileMappingHandle = null;
            }
        }

        /// <summary>
        /// Create is the only caller, and it always passes isReadOnly false.
        /// </summary>
        private MemoryMappedFile(SafeFileMappingHandle handle, bool isReadOnly)
        {
            SafeFileMappingHandle = handle;
            IsReadOnly = isReadOnly;
        }

        public static MemoryMappedFile Create(string name, ulong size)
        {
            if (size < 0)
            {
                throw new ArgumentOutOfRangeException("size", Resource.STRING_OUT_OF_RANGE_ERROR_GREATER_THAN_ZERO);
            }
            // The invalid-handle value as the file backs the mapping with the paging file.
            // ownsHandle false keeps the SafeFileHandle from trying to close that value. A null
            // name gives an unnamed mapping.
            SafeFileMappingHandle safeFileMappingHandle = MemoryUtil.CreateFileMapping(new SafeFileHandle(Kernel32.InvalidHandleValue, false), FileMapProtection.PageReadWrite, size, name);
            if (safeFileMappingHandle.IsInvalid)
            {
                throw new IOException("Creating Memory Mapped File failed.", GetLastWin32Exception());
            }
            return new MemoryMappedFile(safeFileMappingHandle, isReadOnly: false);
        }

        public FileMapView MapView(ulong offset, ulong count)
        {
            // If the granularity were 65536, an offset of 131072 would pass, while 100000 would
            // throw before any native call.
            if (offset % (ulong)SystemUtil.SystemAllocationGranularity != 0)
            {
                throw new ArgumentOutOfRangeException("offset", "The offset must be a multiple of the allocation granularity of the system.");
            }
            // Splits the 64-bit offset into high and low halves. For example, 0x100010000 becomes
            // high 1 and low 0x10000. A read-only mapping requests read access only.
            SafeFileMapViewHandle safeFileMapViewHandle = Kernel32.MapViewOfFile(SafeFileMappingHandle, IsReadOnly ? FileMapAccess.FileMapRead : FileMapAccess.FileMapAllAccess, (uint)(offset >> 32), (uint)(offset & 0xFFFFFFFFu), new UIntPtr(count));
            if (safeFileMapViewHandle.IsInvalid)
            {
                throw new IOException("Mapping view failed.", GetLastWin32Exception());
            }
            return new FileMapView(safeFileMapViewHandle, offset, count);
        }

        /// <summary>
        /// Reads the thread's last Win32 error, so it has to run directly after the failing native
        /// call.
        /// </summary>
        private static Exception GetLastWin32Exception()
        {
            return Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
        }

        public SafeFileMappingHandle SafeFileMappingHandle
        {
            get
            {
                return _safeFileMappingHandle;
            }
            private set
            {
                _safeFileMappingHandle = value;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            private set
            {
                _isReadOnly = value;
            }
        }
    }
}
