/*
 * On explicit disposal, removes the GC memory pressure this buffer recorded (zero meaning none was
 * added), then runs the base cleanup.
 */
using System;

namespace Telranix.SolneVo.Imaging.Memory
{
    public partial class BitmapBuffer : BitmapBufferBase
    {
        private IntPtr _buffer;

        private int _memoryPressure;

        protected override void DisposeManagedResources()
        {
            if (_memoryPressure != 0)
            {
                GC.RemoveMemoryPressure(_memoryPressure);
            }
            base.DisposeManagedResources();
        }
    }
}
