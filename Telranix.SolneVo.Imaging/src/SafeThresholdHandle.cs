/*
 * Owns a native threshold result and releases it through ThresholdNative.FreeBestThreshold; values
 * of 0 or -1 are treated as invalid.
 */
using Microsoft.Win32.SafeHandles;

namespace Telranix.SolneVo.Imaging
{
    class SafeThresholdHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        internal SafeThresholdHandle():base(true)
        {}
        /// <summary>
        /// Takes ownership of an existing pointer.
        /// </summary>
        internal SafeThresholdHandle(nint preexistingHandle)
            : base(true)
        {
            SetHandle(preexistingHandle);
        }

        protected override bool ReleaseHandle()
        {
            return ThresholdNative.FreeBestThreshold(handle);
        }
    }
}
