// Stands in for the FFTWSharp binding of FFTW's single-precision API (fftwf_*): the calls the
// imaging engine makes, passed straight to the native FFTW 3 library (libfftw3f-3.dll on Windows),
// which must ship beside the program.
using System;
using System.Runtime.InteropServices;

namespace FFTWSharp
{
    /// <summary>
    /// Planner flags (FFTW_MEASURE, FFTW_ESTIMATE...), with FFTW's values.
    /// </summary>
    [Flags]
    public enum fftw_flags : uint
    {
        Measure = 0,
        DestroyInput = 1 << 0,
        Unaligned = 1 << 1,
        ConserveMemory = 1 << 2,
        Exhaustive = 1 << 3,
        PreserveInput = 1 << 4,
        Patient = 1 << 5,
        Estimate = 1 << 6
    }

    /// <summary>
    /// Single-precision FFTW: aligned memory, 2-D real transforms and plan execution.
    /// </summary>
    public static class fftwf
    {
        private const string Library = "libfftw3f-3.dll";

        /// <summary>
        /// length bytes of memory aligned for SIMD; free it with free.
        /// </summary>
        [DllImport(Library, EntryPoint = "fftwf_malloc", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr malloc(int length);

        [DllImport(Library, EntryPoint = "fftwf_free", CallingConvention = CallingConvention.Cdecl)]
        public static extern void free(IntPtr mem);

        [DllImport(Library, EntryPoint = "fftwf_destroy_plan", CallingConvention = CallingConvention.Cdecl)]
        public static extern void destroy_plan(IntPtr plan);

        [DllImport(Library, EntryPoint = "fftwf_execute", CallingConvention = CallingConvention.Cdecl)]
        public static extern void execute(IntPtr plan);

        /// <summary>
        /// Plan of the forward transform of nx x ny reals (input) into nx x (ny / 2 + 1) complex
        /// values (output).
        /// </summary>
        [DllImport(Library, EntryPoint = "fftwf_plan_dft_r2c_2d", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr dft_r2c_2d(int nx, int ny, IntPtr input, IntPtr output, fftw_flags flags);

        /// <summary>
        /// Plan of the inverse transform of nx x (ny / 2 + 1) complex values (input) into nx x ny
        /// reals (output), unnormalized.
        /// </summary>
        [DllImport(Library, EntryPoint = "fftwf_plan_dft_c2r_2d", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr dft_c2r_2d(int nx, int ny, IntPtr input, IntPtr output, fftw_flags flags);
    }
}
