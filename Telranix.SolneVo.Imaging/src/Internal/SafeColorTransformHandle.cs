/*
 * Owns a color-transform handle and deletes it through DeleteColorTransform on release. Zero and
 * -1 count as invalid, so a failed CreateMultiProfileTransform needs no cleanup.
 */
using System;
using Microsoft.Win32.SafeHandles;

namespace Telranix.SolneVo.Imaging.Internal
{
    internal class SafeColorTransformHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        [global::System.Security.SecurityCritical]
        internal SafeColorTransformHandle()
            : base(ownsHandle: true)
        {
        }

        [global::System.Security.SecurityCritical]
        internal SafeColorTransformHandle(IntPtr existingHandle)
            : base(ownsHandle: true)
        {
            SetHandle(existingHandle);
        }

        [global::System.Security.SecurityCritical]
        protected override bool ReleaseHandle()
        {
            return ColorManagement.Mscms.DeleteColorTransform(handle);
        }
    }
}
