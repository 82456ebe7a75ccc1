using Microsoft.Win32.SafeHandles;

namespace Telranix.SolneVo.Imaging.ColorProfiles
{
    /// <summary>
    /// Owns an mscms profile handle opened by ColorInterop.WindowsApi.IM_OpenColorTransform and
    /// closes it with CloseColorProfile.
    /// </summary>
    internal sealed class SafeTransform : SafeHandleZeroOrMinusOneIsInvalid
    {
        internal SafeTransform()
            : base(ownsHandle: true)
        {
        }

        [System.Security.SecurityCritical]
        protected override bool ReleaseHandle()
        {
            return ColorInterop.WindowsApi.IM_CloseColorTransform(handle);
        }
    }
}
