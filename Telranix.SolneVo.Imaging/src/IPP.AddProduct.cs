/*
 * Exposes a native float routine from a bundled DLL and builds three- and four-channel variants on
 * top of it by rescaling the region of interest, plus a helper that turns integer histogram counts
 * into fractions of a total.
 */
namespace Telranix.SolneVo.Imaging
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows;

    public static partial class IPP
    {
        [DllImport("Telranix.SolneVo.Imaging.IPP.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern IppStatus AddProductC_32f_C1IR(IntPtr pSrc, int srcStep, float scale, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect);

        /// <summary>
        /// With the default count of -1 the last bin is used as the total, so {2, 3, 5} gives
        /// factor 0.2 and {0.4, 0.6, 1}. An empty array with the default count throws from Last().
        /// A total of zero or less returns an all-zero array.
        /// </summary>
        public static float[] NormalizeHistogram(int[] histogram, int count = -1)
        {
            if (count == -1)
            {
                count = histogram.Last();
            }
            var result = new float[histogram.Length];
            if (count > 0)
            {
                var factor = 1 / (float)count;
                for (var i = 0; i < histogram.Length; i++)
                {
                    result[i] = histogram[i] * factor;
                }
            }
            return result;
        }

        public static IppStatus AddProductC_32f_C4IR(IntPtr pSrc, int srcStep, float scale, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect)
        {
            // Interleaved channels are treated as one channel that is four times as wide, so X=2
            // and Width=10 become 8 and 40 floats. Y and Height stay as they are because rows are
            // reached through the byte steps.
            roiRect.X *= 4;
            roiRect.Width *= 4;
            return AddProductC_32f_C1IR(pSrc, srcStep, scale, pSrcDst, srcDstStep, roiRect);
        }

        public static IppStatus AddProductC_32f_C3IR(IntPtr pSrc, int srcStep, float scale, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect)
        {
            // This is the same widening as the four-channel variant, by three, so X=2 and Width=10
            // become 6 and 30.
            roiRect.X *= 3;
            roiRect.Width *= 3;
            return AddProductC_32f_C1IR(pSrc, srcStep, scale, pSrcDst, srcDstStep, roiRect);
        }
    }
}
