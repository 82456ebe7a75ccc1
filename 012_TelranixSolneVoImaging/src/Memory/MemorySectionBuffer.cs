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
        /// Returns the raw mapping handle without adding a reference. It is only valid while this
        /// buffer has not been disposed.
        /// </summary>
        public IntPtr Section
        {
            get
            {
                return _mappedFile.SafeFileMappingHandle.DangerousGetHandle();
            }
        }

        protected override void DisposeUnmanagedResources()
        {
            base.DisposeUnmanagedResources();
        }

        /// <summary>
        /// Memory pressure is removed only when nonzero, matching how it is added.
        /// </summary>
        protected override void DisposeManagedResources()
        {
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
