/*
 * Owns a color-profile handle and closes it through CloseColorProfile when the handle is released.
 * A stored zero or -1 counts as invalid, so ReleaseHandle is not run for those values.
 */
using System;
using Microsoft.Win32.SafeHandles;

namespace Telranix.SolneVo.Imaging.Internal
{
    internal class SafeColorProfileHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        [global::System.Security.SecurityCritical]
        internal SafeColorProfileHandle()
            : base(ownsHandle: true)
        {
        }

        [global::System.Security.SecurityCritical]
        internal SafeColorProfileHandle(IntPtr existingHandle)
            : base(ownsHandle: true)
        {
            SetHandle(existingHandle);
        }

        [global::System.Security.SecurityCritical]
        protected override bool ReleaseHandle()
        {
            return ColorManagement.Mscms.CloseColorProfile(handle);
        }
    }
}
