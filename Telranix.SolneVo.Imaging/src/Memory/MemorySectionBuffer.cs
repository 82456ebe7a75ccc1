/*
 * Bitmap buffer placed in a paging-file-backed memory mapping. The constructor creates the
 * mapping, maps a view of all of it at offset 0 (a multiple of any granularity), uses the view
 * address as the buffer, and tells the GC about the unmanaged bytes. Section exposes the mapping
 * handle itself.
 */
using System;
using Microsoft.Win32.SafeHandles;

namespace Telranix.SolneVo.Imaging.Memory
{
    public class MemorySectionBuffer : BitmapBufferBase
    {
        private IntPtr _buffer;

        private int _memoryPressure;

        private MemoryMappedFile _mappedFile;

        private FileMapView _view;

        /// <summary>
        /// A buffer in an unnamed section of the paging file, mapped whole; the row bytes are
        /// rounded up to the alignment as in AlignedMemoryBuffer.
        /// </summary>
        public MemorySectionBuffer(int pixelWidth, int pixelHeight, int bytesPerPixel, int alignment)
        {
            // For example, width 10 at 3 bytes per pixel with alignment 16 gives (30+15)/16*16 =
            // 48 bytes per row.
            int stride = (pixelWidth * bytesPerPixel + alignment - 1) / alignment * alignment;
            int bufferSize = stride * pixelHeight;
            _mappedFile = MemoryMappedFile.Create(null, (ulong)bufferSize);
            _view = _mappedFile.MapView(0, (ulong)bufferSize);
            _buffer = _view.SafeFileMapViewHandle.DangerousGetHandle();
            _memoryPressure = bufferSize;
            // Added pressure must be removed in the same amount, which DisposeManagedResources
            // does with the stored value.
            GC.AddMemoryPressure(_memoryPressure);
            Initialize(_buffer, bufferSize, stride);
        }

        public IntPtr Section
        {
            get
            {
                // The raw handle is only valid while this buffer is undisposed, because disposal
                // releases the mapping.
                return _mappedFile.SafeFileMappingHandle.DangerousGetHandle();
            }
        }

        protected override void DisposeUnmanagedResources()
        {
            base.DisposeUnmanagedResources();
        }

        protected override void DisposeManagedResources()
        {
            // All of this runs on explicit Dispose only. On the finalizer path, the mapping and
            // view handles fall to their own finalizers, and the memory pressure is not removed.
            _mappedFile.Dispose();
            _view.Dispose();
            if (_memoryPressure != 0)
            {
                GC.RemoveMemoryPressure(_memoryPressure);
            }
            base.DisposeManagedResources();
        }
    }
}
