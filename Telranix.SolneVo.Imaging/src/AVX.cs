/*
 * Declares stdcall P/Invoke bindings to functions exported by the native SolneVo.Imaging.SSE.dll,
 * resolved by entry point name on first call; all are internal, and pointer arguments need an
 * unsafe context with the memory kept fixed during the call.
 */
using System;
using System.Runtime.InteropServices;

namespace Telranix.SolneVo.Imaging
{
    public static class AVX
    {
        /// <summary>
        /// Without MarshalAs, the bool return is marshaled as a four-byte Win32 BOOL.
        /// </summary>
        [DllImport("SolneVo.Imaging.SSE.dll", EntryPoint = "VerifyAVXSupport", CallingConvention = CallingConvention.StdCall)]
        internal static extern bool VerifyAVXSupport();

        [DllImport("SolneVo.Imaging.SSE.dll", EntryPoint = "Adjust_Rgba128F_AVX", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe void AdjustRgba128F(
            Byte* pixels, 
            int width, int height, int stride,
            Single value0, Single value1, Single value2, Single value3);

        [DllImport("SolneVo.Imaging.SSE.dll", EntryPoint = "MatrixMultAVX", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe bool MatrixMult(
            Byte* pixels, 
            int width, int height, int stride, 
            Single* matrix);

        /// <summary>
        /// Dimensions precede the buffers here, and source and destination each take their own
        /// stride.
        /// </summary>
        [DllImport("SolneVo.Imaging.SSE.dll", EntryPoint = "Rgba128F_To_Bgra32_AVX", CallingConvention = CallingConvention.StdCall)]
        internal static extern unsafe void Rgba128FToBgra32(
            int width, int height, 
            Byte* source, int sourceStride, 
            Byte* destination, int destinationStride);
    }
}
