/*
 * Exposes the native export nnf to managed code, passing an image pointer, patch size and
 * Int32Rect region.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;


namespace CloneStampViewModels
{
    internal static class NativeImagingMethods
    {
        /// <summary>
        /// The bool result uses default marshalling as a four-byte Win32 BOOL.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.IPP.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "nnf")]
public static extern bool NearestNeighborField(IntPtr image, int patchSize, Int32Rect region);

    }
}
