/*
 * Owns a native IPP allocation and releases it through IPPNative.ippFree; handles of 0 or -1 count
 * as invalid and are never released.
 */
using Microsoft.Win32.SafeHandles;

namespace Telranix.SolneVo.Imaging
{
    class SafeIPPHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        internal SafeIPPHandle()
            : base(true)
        {

        }

        /// <summary>
        /// Takes ownership of an existing pointer.
        /// </summary>
        internal SafeIPPHandle(nint preexistingHandle) 
            :base(true)
        {
            SetHandle(preexistingHandle);
        }

        protected override bool ReleaseHandle()
        {
            return IPPNative.ippFree(handle);
        }
    }
}
