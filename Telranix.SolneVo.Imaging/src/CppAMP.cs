/*
 * Declares P/Invoke entry points into one native library, all using stdcall, for float array
 * powers, matrix multiplication and two convolution variants. Only is_supported is public. The
 * rest are internal and take raw pointers, so callers must pass pinned or unmanaged memory that
 * stays valid for the whole call.
 */
using System.Runtime.InteropServices;

namespace Telranix.SolneVo.Imaging
{
	public static class CppAMP
	{
		/// <summary>
		/// The library is loaded on the first call to any of these members. This one returns an
		/// int, not a bool.
		/// </summary>
		[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern int is_supported();

		[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
		internal unsafe static extern void square_array(float* p0, int p1);

		[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
		internal unsafe static extern void pow_array(float* p0, int p1, float p2);

		[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
		internal unsafe static extern void pow_array2(float* p0, int p1, int p2, float p3);

		/// <summary>
		/// The bool return uses default marshalling, as a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
		internal unsafe static extern bool AMP_MatrixMult(byte* p0, int p1, int p2, int p3, float* p4);

		[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
		internal unsafe static extern void AMP_Convolution_Simple(byte* p0, int p1, byte* p2, int p3, int p4, int p5, float* p6, int p7);

		[DllImport("SolneVo.Imaging.SSE.dll", CallingConvention = CallingConvention.StdCall)]
		internal unsafe static extern void AMP_Convolution_Tiled(byte* p0, int p1, byte* p2, int p3, int p4, int p5, float* p6, int p7);
	}
}
