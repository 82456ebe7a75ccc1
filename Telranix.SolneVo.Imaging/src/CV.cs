/*
 * Exposes routines of a native imaging library to managed code through P/Invoke and supplies the
 * OpenCV-style element type codes those routines expect. Most members are extern declarations that
 * take raw buffer pointers, a row step per buffer and a region given as a size or rectangle.
 * Callers own every buffer and must keep it valid for the whole call. A smaller set of managed
 * wrappers fill in fixed type codes, multiply eps by 255 squared, check a channel count, or turn
 * lists of double-precision points into pinned fixed-point arrays before calling the matching
 * extern. CV_MAKETYPE packs a depth constant and a channel count into one code, and the CV_MAT_*
 * helpers unpack it again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using Telranix.SolneVo.Imaging.OpenCV;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// All state is static. CV_DEPTH_MAX and CV_MAT_DEPTH_MASK are computed once when the type
    /// initializes. CV_MAKETYPE and the mask properties instead read CV_CN_SHIFT and CV_CN_MAX on
    /// every call. These public fields therefore have to keep their initial values, or encoding and
    /// decoding stop agreeing.
    /// </summary>
    public static class CV
    {
        /// <summary>
        /// Maximum channels count
        /// </summary>
        public static int CV_CN_MAX = 512;

        /// <summary>
        /// Amount to shift channel value when comparing depth
        /// </summary>
        public static int CV_CN_SHIFT = 3;

        /// <summary>
        /// Number of depth values
        /// </summary>
        public static int CV_DEPTH_MAX = 1 << CV_CN_SHIFT;

        /// <summary>
        /// 8-bit unsigned integer
        /// </summary>
        public static int CV_8U = 0;

        /// <summary>
        /// 8-bit signed integer
        /// </summary>
        public static int CV_8S = 1;

        /// <summary>
        /// 16-bit unsigned integer
        /// </summary>
        public static int CV_16U = 2;

        /// <summary>
        /// 16-bit signed integer
        /// </summary>
        public static int CV_16S = 3;

        /// <summary>
        /// 32-bit signed integer
        /// </summary>
        public static int CV_32S = 4;

        /// <summary>
        /// 32-bit floating point value
        /// </summary>
        public static int CV_32F = 5;

        /// <summary>
        /// 64-bit floating point value
        /// </summary>
        public static int CV_64F = 6;

        /// <summary>
        /// With CV_CN_SHIFT = 3, CV_DEPTH_MAX is 1 &lt;&lt; 3 = 8 and this mask is 7, so the low
        /// three bits of a type code hold the depth (0 to 6 for the constants above). Static
        /// initializers run in textual order, so this field must stay below CV_DEPTH_MAX. Read
        /// before CV_DEPTH_MAX is set, it would be 0 - 1 = -1 and keep every bit.
        /// </summary>
        public static int CV_MAT_DEPTH_MASK = CV_DEPTH_MAX - 1;

        #region Calculate Distance

        /// <summary>
        /// Reads the mask buffer and writes the weight buffer, each through its own row step, and
        /// both must span roiSize. DistanceTypes and DistanceTransformMasks cross the boundary as
        /// their integer values, so their numbering must match the native side.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void DistanceTransform_8u32f_C1R(IntPtr pMask, int maskStep, IntPtr pWeight, int weightStep, Int32Size roiSize, DistanceTypes distanceType, DistanceTransformMasks maskSize);

        #endregion

        #region Rolling guidance filter

        /// <summary>
        /// A single srcDstType code describes both buffers, so source and destination must share
        /// one element type; build it with CV_MAKETYPE or a CV_* property. Optional-argument
        /// defaults are copied into each calling assembly at compile time, so callers keep old
        /// values until they are rebuilt.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void RollingGuidanceFilter(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, int srcDstType, Int32Rect roiRect, int d = -1, double sigmaColor = 25.0, double sigmaSpace = 3.0, int numOfIter = 4, int borderType = 4);

        #endregion

        #region Shift Map

        /// <summary>
        /// Source and destination share srcDstType and size, while the mask has its own pointer and
        /// step.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void ShiftMap(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, int srcDstType, Int32Size size, IntPtr pMask, int maskStep);

        #endregion

        #region L0 smoothing

        /*
		 * lambda : primary parameter used to control the sparseness of the gradient. Suggested value : 0.02
		 *	when image is 8 bit-depth
		 *	lambda : primary parameter used to control the sparseness of the gradient. Suggested value : 0.2 when image is normalized (i.e, 0~1)
		 * kappa : secondary parameter used to accelerate the solver. Suggested value : 2.0
		 * */
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void L0Smooth(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, int srcDstType, Int32Rect roiRect, double lambda = 0.2, double kappa = 2.0);

        #endregion

        #region Canny edge detection

        /// <summary>
        /// No type code is passed, so the native side cannot learn the element type from the call.
        /// Buffers must already be in the single format that this entry point is built for, and the
        /// same holds for every other declaration without a type argument.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void Canny_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, double threshold1, double threshold2);

        #endregion

        #region Image inpaint

        /// <summary>
        /// Array overload: the images travel as packed uint arrays with no row step, so rows must
        /// lie back to back. destW and destH are passed by reference, so values the native side
        /// stores in them reach the caller. [In, Out] on pDst likewise brings the written pixels
        /// back into the managed array.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void Inpaint_8u_C4MR([In] uint[] pSrc, [In] uint[] pMask, [In, Out] uint[] pDst, int srcW, int srcH, ref int destW, ref int destH, int radius);

        /// <summary>
        /// Pointer overload of the same entry point, callable only from unsafe code. destW and
        /// destH are raw int addresses, typically of locals. Nothing here pins the three image
        /// buffers, so the caller must keep them fixed for the whole call.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public unsafe static extern void Inpaint_8u_C4MR(IntPtr pSrc, IntPtr pMask, IntPtr pDst, int srcW, int srcH, int* destW, int* destH, int radius);

        #endregion

        #region Joint Bilateral Upsampling

        /// <summary>
        /// Unlike the other JBU declarations, source and destination each carry their own size, and
        /// that size comes before the step in the argument order: pSrc, srcSize, srcStep. sigmaS
        /// and sigmaR are float, not double.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void JBU(IntPtr pGuide, int guideStep, IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, int radius, float sigmaS, float sigmaR);

        /// <summary>
        /// One shared rectangle replaces the separate sizes, so guide, source and destination are
        /// addressed over the same region, each through its own step.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void JBU_8u_C1R(IntPtr pGuide, int guideStep, IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect rect, int radius, float sigmaS, float sigmaR);

        /// <summary>
        /// Same argument shape as JBU_8u_C1R; only the native entry point differs.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void JBU_8u_C3C1R(IntPtr pGuide, int guideStep, IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect rect, int radius, float sigmaS, float sigmaR);

        /// <summary>
        /// Adds a mask pointer and mask step between the rectangle and the radius; all other
        /// arguments keep the order of JBU_8u_C3C1R.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void JBU_8u_C3C1MR(IntPtr pGuide, int guideStep, IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect rect, IntPtr pMask, int maskStep, int radius, float sigmaS, float sigmaR);

        #endregion

        #region Guided Filter

        // General usage for non-normalized images
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void LocalGuidedFilter(IntPtr pGuide, int guideStep, int guideType, IntPtr pSrcDst, int srcDstStep, int srcDstType, IntPtr pMask, int maskStep, int maskType, Int32Rect roiRect, int radius, double eps);

        /// <summary>
        /// The guide is declared CV_8UC3 = 16, the single data buffer pSrcDst CV_8UC1 = 0 and the
        /// mask CV_32FC1 = 5. eps is multiplied by 255 × 255 = 65025, so a value chosen for
        /// intensities in 0..1 is expressed in 8-bit units; for example 0.01 becomes 650.25.
        /// </summary>
        public static void LocalGuidedFilter_8u_C3C1R(IntPtr pGuide, int guideStep, IntPtr pSrcDst, int srcDstStep, IntPtr pMask, int maskStep, Int32Rect roiRect, int radius, double eps)
        {
            // Normalize input arguments
            LocalGuidedFilter(pGuide, guideStep, CV_8UC3, pSrcDst, srcDstStep, CV_8UC1, pMask, maskStep, CV_32FC1, roiRect, radius, eps * 255 * 255);
        }

        /// <summary>
        /// All three buffers are CV_32FC1 = 5 and eps is forwarded unchanged, so it must already be
        /// in the units of the float data.
        /// </summary>
        public static void LocalGuidedFilter_32f_C1R(IntPtr pGuide, int guideStep, IntPtr pSrcDst, int srcDstStep, IntPtr pMask, int maskStep, Int32Rect roiRect, int radius, double eps)
        {
            LocalGuidedFilter(pGuide, guideStep, CV_32FC1, pSrcDst, srcDstStep, CV_32FC1, pMask, maskStep, CV_32FC1, roiRect, radius, eps);
        }

        // General usage for non-normalized images
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void GuidedFilter(IntPtr pGuide, int guideStep, int guideType, IntPtr pSrc, int srcStep, int srcType, IntPtr pDst, int dstStep, int dstType, Int32Rect roiRect, int radius, double eps, int dDepth = -1);

        /// <summary>
        /// Writes to a separate destination. The guide is CV_8UC3 = 16, source and destination are
        /// CV_8UC1 = 0, eps is scaled by 65025 as in the local variant, and dDepth keeps its
        /// default of -1.
        /// </summary>
        public static void GuidedFilter_8u_C3C1R(IntPtr pGuide, int guideStep, IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int radius, double eps)
        {
            // Normalize input arguments
            GuidedFilter(pGuide, guideStep, CV_8UC3, pSrc, srcStep, CV_8UC1, pDst, dstStep, CV_8UC1, roiRect, radius, eps * 255 * 255);
        }

        /// <summary>
        /// Takes a guide and one data buffer but no separate source, so pDst is the only image data
        /// the native call receives; scale defaults to 1 and dDepth to -1.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void FastGuidedFilter(IntPtr pGuide, int guideStep, int guideType, IntPtr pDst, int dstStep, int dstType, Int32Rect roiRect, int radius, double eps, int scale = 1, int dDepth = -1);

        /// <summary>
        /// The buffer named pSrc is handed over as the extern's pDst with type CV_8UC1 = 0, so it
        /// is the one data buffer the native filter works on. The guide is CV_8UC3 = 16, eps is
        /// scaled by 65025, and scale is forwarded unchanged.
        /// </summary>
        public static void FastGuidedFilter_8u_C3C1R(IntPtr pGuide, int guideStep, IntPtr pSrc, int srcStep, Int32Rect roiRect, int radius, double eps, int scale = 1)
        {
            // Normalize input arguments
            FastGuidedFilter(pGuide, guideStep, CV_8UC3, pSrc, srcStep, CV_8UC1, roiRect, radius, eps * 255 * 255, scale);
        }

        /// <summary>
        /// Uses the same guide and source types as GuidedFilter_8u_C3C1R and the same eps scaling.
        /// The destination is declared CV_16UC1 = 2, and an explicit depth replaces the default -1.
        /// </summary>
        public static void GuidedFilter_8u16u_C3C1R(IntPtr pGuide, int guideStep, IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int radius, double eps)
        {
            // Normalize input arguments
            GuidedFilter(pGuide, guideStep, CV_8UC3, pSrc, srcStep, CV_8UC1, pDst, dstStep, CV_16UC1, roiRect, radius, eps * 255 * 255, CV_16S);
        }

        /// <summary>
        /// The source is 8-bit, but the destination is CV_32FC1 = 5 with dDepth CV_32F = 5. eps is
        /// passed through without the 65025 factor, so callers supply it already in its final
        /// units.
        /// </summary>
        public static void GuidedFilter_8u32f_C3C1R(IntPtr pGuide, int guideStep, IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int radius, double eps)
        {
            GuidedFilter(pGuide, guideStep, CV_8UC3, pSrc, srcStep, CV_8UC1, pDst, dstStep, CV_32FC1, roiRect, radius, eps, CV_32F);
        }

        /// <summary>
        /// The guide is CV_16UC3 = 2 + (2 &lt;&lt; 3) = 18, and source and destination are CV_16UC1
        /// = 2. eps still gets the 255 × 255 factor, so 0.001 becomes 65.025.
        /// </summary>
        public static void GuidedFilter_16u_C3C1R(IntPtr pGuide, int guideStep, IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int radius, double eps)
        {
            // Normalize input arguments
            GuidedFilter(pGuide, guideStep, CV_16UC3, pSrc, srcStep, CV_16UC1, pDst, dstStep, CV_16UC1, roiRect, radius, eps * 255 * 255);
        }

        /// <summary>
        /// The float guide is CV_32FC3 = 5 + 16 = 21, with single-channel float source and
        /// destination (5); eps is unchanged.
        /// </summary>
        public static void GuidedFilter_32f_C3C1R(IntPtr pGuide, int guideStep, IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int radius, double eps)
        {
            GuidedFilter(pGuide, guideStep, CV_32FC3, pSrc, srcStep, CV_32FC1, pDst, dstStep, CV_32FC1, roiRect, radius, eps);
        }

        /// <summary>
        /// Source and destination are three-channel here too, all CV_32FC3 = 21, and eps is
        /// unchanged.
        /// </summary>
        public static void GuidedFilter_32f_C3R(IntPtr pGuide, int guideStep, IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int radius, double eps)
        {
            GuidedFilter(pGuide, guideStep, CV_32FC3, pSrc, srcStep, CV_32FC3, pDst, dstStep, CV_32FC3, roiRect, radius, eps);
        }

        /// <summary>
        /// Every buffer, the guide included, is CV_8UC1 = 0; eps is scaled by 65025.
        /// </summary>
        public static void GuidedFilter_8u_C1R(IntPtr pGuide, int guideStep, IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int radius, double eps)
        {
            // Normalize input arguments
            GuidedFilter(pGuide, guideStep, CV_8UC1, pSrc, srcStep, CV_8UC1, pDst, dstStep, CV_8UC1, roiRect, radius, eps * 255 * 255);
        }

        // General usage for non-normalized images
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void VariableGuidedFilter(IntPtr pGuide, int guideStep, int guideType, IntPtr pSrc, int srcStep, int srcType, IntPtr pDst, int dstStep, int dstType, Int32Rect roiRect, int radius, double eps);

        /// <summary>
        /// Same type codes and eps scaling as GuidedFilter_8u_C3C1R (guide 16, source and
        /// destination 0, eps × 65025), but calls VariableGuidedFilter instead.
        /// </summary>
        public static void VariableGuidedFilter_8u_C3C1R(IntPtr pGuide, int guideStep, IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int radius, double eps)
        {
            // Normalize input arguments
            VariableGuidedFilter(pGuide, guideStep, CV_8UC3, pSrc, srcStep, CV_8UC1, pDst, dstStep, CV_8UC1, roiRect, radius, eps * 255 * 255);
        }

        /// <summary>
        /// Single-channel guide variant: all three codes are CV_8UC1 = 0, with the same 65025
        /// factor on eps.
        /// </summary>
        public static void VariableGuidedFilter_8u_C1R(IntPtr pGuide, int guideStep, IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int radius, double eps)
        {
            // Normalize input arguments
            VariableGuidedFilter(pGuide, guideStep, CV_8UC1, pSrc, srcStep, CV_8UC1, pDst, dstStep, CV_8UC1, roiRect, radius, eps * 255 * 255);
        }

        /// <summary>
        /// Guide, source and destination each take their own type code; lambda_attenuation and
        /// num_iter default to 0.25 and 3.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void FastGlobalSmootherFilter(IntPtr pGuide, int guideStep, int guideType, IntPtr pSrc, int srcStep, int srcType, IntPtr pDst, int dstStep, int dstType, Int32Rect roiRect, double lambda, double sigma_color, double lambda_attenuation = 0.25, int num_iter = 3);

        /// <summary>
        /// The guide is always 8-bit, and its type comes from CV_MAKETYPE(CV_8U, guideChannels): 1
        /// gives 0 and 3 gives 16. Source and destination are both CV_32FC1 = 5.
        /// </summary>
        public static void FastGlobalSmootherFilter_32f_C1R(IntPtr pGuide, int guideStep, int guideChannels, IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, double lambda, double sigma_color, double lambda_attenuation = 0.25, int num_iter = 3)
        {
            // Rejects any other channel count before native code runs. For example, 4 throws
            // ArgumentOutOfRangeException and no buffer is touched.
            if (guideChannels != 1 && guideChannels != 3)
                throw new ArgumentOutOfRangeException("guideChannels", "It should have 8-bit depth and either 1 or 3 channels.");

            FastGlobalSmootherFilter(pGuide, guideStep, CV_MAKETYPE(CV_8U, guideChannels),
                pSrc, srcStep, CV_32FC1, pDst, dstStep, CV_32FC1, roiRect, lambda, sigma_color, lambda_attenuation, num_iter);
        }

        /// <summary>
        /// In-place form: the same pointer and step go in as both source and destination, so the
        /// channel check and type codes of FastGlobalSmootherFilter_32f_C1R apply unchanged.
        /// </summary>
        public static void FastGlobalSmootherFilter_32f_C1IR(IntPtr pGuide, int guideStep, int guideChannels, IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, double lambda, double sigma_color, double lambda_attenuation = 0.25, int num_iter = 3)
        {
            FastGlobalSmootherFilter_32f_C1R(pGuide, guideStep, guideChannels, pSrcDst, srcDstStep, pSrcDst, srcDstStep, roiRect, lambda, sigma_color, lambda_attenuation, num_iter);
        }

        /// <summary>
        /// adjust_outliers has no MarshalAs, so it crosses as the default 4-byte P/Invoke Boolean;
        /// the same holds for every bool parameter in this class.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void AMFilter(IntPtr pGuide, int guideStep, int guideType, IntPtr pSrc, int srcStep, int srcType, IntPtr pDst, int dstStep, int dstType, Int32Rect roiRect, double sigma_r, double sigma_s, bool adjust_outliers = false);
        #endregion

        #region Block-matching and 3D filtering

        /// <summary>
        /// Only the buffers, the shared srcDstType and the region are required; every tuning value
        /// has a default that is compiled into each caller.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void BM3D(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, int srcDstType, Int32Rect roiRect, float h = 1, int templateWindowSize = 4, int searchWindowSize = 16,
            int blockMatchingStep1 = 2500, int blockMatchingStep2 = 400, int groupSize = 8, int slidingStep = 1, float beta = 2.0f,
            int normType = 4, int step = 0, int transformType = 0);

        #endregion

        #region Discrete cosine transform denoising

        /*
		 * patchSize : the patch size (of DCT block) used to denoise image. Suggested value : 30
		 * */
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void DCTDenoising(IntPtr pSrc, int srcStep, int srcType, IntPtr pDst, int dstStep, int dstType, Int32Rect roiRect, double sigma, int patchSize);

        #endregion

        #region Fast Non-Local Means Denoising

        /// <summary>
        /// The single-channel form takes h as one float; the window sizes default to 7 and 21.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void FastNlMeansDenoising_16u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float h, int templateWindowSize = 7, int searchWindowSize = 21);

        /// <summary>
        /// h is marshaled as a pointer to its first element and its length is not passed. The array
        /// must therefore hold at least as many entries as the native side reads.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void FastNlMeansDenoising_16u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float[] h, int templateWindowSize = 7, int searchWindowSize = 21);

        /// <summary>
        /// Same rule for h as in the three-channel form: its length is not passed.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void FastNlMeansDenoising_16u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float[] h, int templateWindowSize = 7, int searchWindowSize = 21);

        /// <summary>
        /// Takes separate float strengths h_luminance and h_color instead of an array.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void FastNlMeansDenoisingColored_8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float h_luminance, float h_color, int templateWindowSize = 7, int searchWindowSize = 21);

        #endregion

        #region K Means

        /// <summary>
        /// pCenters, pStdDev and pCount are caller-provided raw pointers whose sizes are not
        /// passed. They must be large enough for clusterCount entries in whatever layout the native
        /// side writes. The native int result is returned unchanged.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int KMeans2_32f_C3R(IntPtr pSrc, int srcStep, IntPtr pLabel, int labelStep, Int32Rect roiRect, int clusterCount, int attempts, int flags, IntPtr pCenters, IntPtr pStdDev, IntPtr pCount);

        /// <summary>
        /// pInput is described only by dims and count, with no step, so the samples must be packed
        /// contiguously; the native double result is returned unchanged.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern double KMeans(IntPtr pInput, int dims, int count, IntPtr pClusters, int K, int attempts, int flags, IntPtr pCenters);

        #endregion

        #region Histogram comparison

        /// <summary>
        /// One count describes both histograms, so they must have the same length; HistCompMethods
        /// crosses as its integer value.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern double CompareHist(IntPtr pHist1, IntPtr pHist2, int count, HistCompMethods method);

        #endregion

        #region Graph based segmentation

        /// <summary>
        /// Source and destination share roiRect, and iterations is the only tuning argument.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void GrabCut_8u_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int iterations);

        /// <summary>
        /// Takes both a full size and a rect inside it, unlike the roiRect-only variants.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void GrabCutRect_8u_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size size, Int32Rect rect, int iterations, bool maskToAlpha);

        // { begin, eval }
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void GrabCutInit_8u_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr pBgdModel, IntPtr pFgdModel, int iterations);

        /// <summary>
        /// Shares the pBgdModel and pFgdModel parameters with GrabCutInit_8u_C3C1R, following the
        /// begin/eval pairing noted above. The model pointers are raw and not owned here, so they
        /// must stay valid from the first call through the last.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void GrabCutEval_8u_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr pBgdModel, IntPtr pFgdModel, int iterations);

        /// <summary>
        /// Same arguments as GrabCut_8u_C3C1R, bound to a different native entry point.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void GrabCut_8u_C4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int iterations);

        // { begin, eval }
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void GrabCutInit_8u_C4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr pBgdModel, IntPtr pFgdModel, int iterations);

        /// <summary>
        /// Pairs with GrabCutInit_8u_C4C1R under the same model-buffer rule.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void GrabCutEval_8u_C4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr pBgdModel, IntPtr pFgdModel, int iterations);

        /// <summary>
        /// The iteration count is named iterCount here, and by defaults to 10.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void GrabCutInitShrunk_8u_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int iterCount, int by = 10);

        #endregion

        #region Resize

        /// <summary>
        /// Takes only the source pointer, its step, the region, the scale factors fx and fy and a
        /// mode; no destination or type code is passed.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void Resize(IntPtr pSrc, int srcStep, Int32Rect roiRect, double fx, double fy, int mode);

        #endregion

        #region Invert image

        /// <summary>
        /// A single buffer and its size are the only data arguments, so any result lands in that
        /// buffer.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void Invert_32f_C1R(IntPtr pDst, int dstStep, Int32Size roiSize);

        #endregion

        #region Threshold

        /// <summary>
        /// ThresholdTypes crosses as its int value, so the enum below must keep the native
        /// numbering.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void Threshold_32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size roiSize, float threshold, float maxVal, CV.ThresholdTypes type);

        #endregion

        #region Flood fill

        /// <summary>
        /// Works on one buffer of dstSize, starting from seedPoint with newVal.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void FloodFill_32f_C1R(IntPtr pDst, int dstStep, Int32Size dstSize, Int32Point seedPoint, float newVal);

        /// <summary>
        /// pRect is an out parameter, so the rectangle the native call stores is available to the
        /// caller on return. loDiff and upDiff default to 0 and flags to 4.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void FloodFill_8u_C1IR(IntPtr pDst, int dstStep, Int32Size size, Int32Point seedPoint, byte newVal, out Int32Rect pRect, byte loDiff = 0, byte upDiff = 0, int flags = 4);

        #endregion

        #region Fill poly

        /// <summary>
        /// SizeParamIndex = 5 names the zero-based sixth parameter, contours, as the element count
        /// of pts and npts. pts holds one address per contour and npts the matching point counts.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void FillPoly_32f_C1R(IntPtr pDst, int dstStep, Int32Size dstSize,
            [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)] IntPtr[] pts,
            [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)] int[] npts, int contours, float color, bool antialiased, int shift, Int32Point offset);

        /// <summary>
        /// Converts each contour to fixed point by multiplying every coordinate by 2^shift and
        /// rounding; with shift 2 the multiplier is 4 and (1.3, 2.6) becomes (5, 10). Each
        /// converted contour is pinned so the garbage collector cannot move it while native code
        /// follows the raw addresses in ppts. The handles are released after the call.
        /// </summary>
        public static void FillPoly_32f_C1R(IntPtr pDst, int dstStep, Int32Size dstSize, List<List<Point>> pts, float color, bool antialiased, int shift, Point offset)
        {
            // pts must not be null; an empty list gives zero-length arrays and a contour count of
            // 0.
            int nContours = pts.Count;
            // With shift 0 the multiplier is 1, so coordinates are only rounded to whole pixels.
            double multiplier = Math.Pow(2, shift);

            IntPtr[] ppts = new IntPtr[nContours];
            int[] pts_npts = new int[nContours];
            // Holds one handle per contour in the same order as ppts, so handle iContour pins the
            // array whose address is in ppts[iContour].
            var pts_array = new List<GCHandle>();             // List of pinned arrays. We need to upin them.

            for (int iContour = 0; iContour < nContours; iContour++)
            {
                int npts = pts[iContour].Count;
                pts_npts[iContour] = npts;

                var pts_tmp = new Int32Point[npts];

                for (int i = 0; i < npts; i++)
                {
                    // Math.Round rounds halves to even by default, so 2.5 becomes 2 and 3.5
                    // becomes 4 before the int cast.
                    int x = (int)Math.Round(pts[iContour][i].X * multiplier);
                    int y = (int)Math.Round(pts[iContour][i].Y * multiplier);
                    pts_tmp[i] = new Int32Point(x, y);
                }

                // Pinning is what keeps the address from AddrOfPinnedObject valid. An unpinned
                // array could move during a collection and leave ppts pointing at stale memory.
                var pinnedArray = GCHandle.Alloc(pts_tmp, GCHandleType.Pinned);
                pts_array.Add(pinnedArray);
                ppts[iContour] = pinnedArray.AddrOfPinnedObject();
            }

            // The offset is scaled by the same multiplier as the points, so both are in one
            // fixed-point unit; with shift 2, an offset of (0.5, 0) becomes (2, 0).
            FillPoly_32f_C1R(pDst, dstStep, dstSize, ppts, pts_npts, nContours, color, antialiased, shift, new Int32Point((int)Math.Round(offset.X * multiplier), (int)Math.Round(offset.Y * multiplier)));

            // The bound equals pts_array.Count because exactly one handle was added per contour.
            // Any handle left unfreed keeps its array pinned.
            for (int iArray = 0; iArray < nContours; iArray++)
            {
                pts_array[iArray].Free();
            }
        }

        /// <summary>
        /// Single-contour form: the whole list is one polygon, converted and pinned the same way,
        /// with contours fixed at 1. An empty list still sends one contour of zero points.
        /// </summary>
        public static void FillPoly_32f_C1R(IntPtr pDst, int dstStep, Int32Size dstSize, IList<Point> pts, float color, bool antialiased, int shift, Point offset)
        {
            int nContours = 1;
            double multiplier = Math.Pow(2, shift);

            IntPtr[] ppts = new IntPtr[nContours];
            int[] pts_npts = new int[nContours];
            var pts_array = new List<GCHandle>();             // List of pinned arrays. We need to upin them.

            pts_npts[0] = pts.Count;
            Int32Point[] pts_tmp = new Int32Point[pts.Count];

            for (int i = 0; i < pts.Count; i++)
            {
                int x = (int)Math.Round(pts[i].X * multiplier);
                int y = (int)Math.Round(pts[i].Y * multiplier);
                pts_tmp[i] = new Int32Point(x, y);
            }

            var pinnedArray = GCHandle.Alloc(pts_tmp, GCHandleType.Pinned);
            pts_array.Add(pinnedArray);
            ppts[0] = pinnedArray.AddrOfPinnedObject();

            // Offset scaling matches the points, as in the multi-contour overload.
            FillPoly_32f_C1R(pDst, dstStep, dstSize, ppts, pts_npts, nContours, color, antialiased, shift, new Int32Point((int)Math.Round(offset.X * multiplier), (int)Math.Round(offset.Y * multiplier)));

            for (int iArray = 0; iArray < nContours; iArray++)
            {
                pts_array[iArray].Free();
            }
        }

        /// <summary>
        /// 8-bit counterpart of FillPoly_32f_C1R: color is a byte, and lineType takes the place of
        /// the antialiased flag. pts and npts follow the same contour-count convention.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void FillPoly_8u_C1R(IntPtr pDst, int dstStep, Int32Size dstSize,
            [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)] IntPtr[] pts,
            [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)] int[] npts, int contours, byte color, int lineType, int shift, Int32Point offset);

        /// <summary>
        /// Same conversion and pinning as the float multi-contour overload. Defaults are LINE_8,
        /// shift 0 (multiplier 1) and offset (0, 0), since new Point() has zero coordinates.
        /// </summary>
        public static void FillPoly_8u_C1R(IntPtr pDst, int dstStep, Int32Size dstSize, List<List<Point>> pts, byte color, int lineType = (int)CvLineType.LINE_8, int shift = 0, Point offset = new Point())
        {
            int nContours = pts.Count;
            double multiplier = Math.Pow(2, shift);

            IntPtr[] ppts = new IntPtr[nContours];
            int[] pts_npts = new int[nContours];
            var pts_array = new List<GCHandle>();             // List of pinned arrays. We need to upin them.

            for (int iContour = 0; iContour < nContours; iContour++)
            {
                int npts = pts[iContour].Count;
                pts_npts[iContour] = npts;

                var pts_tmp = new Int32Point[npts];

                for (int i = 0; i < npts; i++)
                {
                    int x = (int)Math.Round(pts[iContour][i].X * multiplier);
                    int y = (int)Math.Round(pts[iContour][i].Y * multiplier);
                    pts_tmp[i] = new Int32Point(x, y);
                }

                var pinnedArray = GCHandle.Alloc(pts_tmp, GCHandleType.Pinned);
                pts_array.Add(pinnedArray);
                ppts[iContour] = pinnedArray.AddrOfPinnedObject();
            }

            FillPoly_8u_C1R(pDst, dstStep, dstSize, ppts, pts_npts, nContours, color, lineType, shift, new Int32Point((int)Math.Round(offset.X * multiplier), (int)Math.Round(offset.Y * multiplier)));

            for (int iArray = 0; iArray < nContours; iArray++)
            {
                pts_array[iArray].Free();
            }
        }

        /// <summary>
        /// Single-contour 8-bit overload with the same defaults and the same one-contour handling
        /// of an empty list.
        /// </summary>
        public static void FillPoly_8u_C1R(IntPtr pDst, int dstStep, Int32Size dstSize, IList<Point> pts, byte color, int lineType = (int)CvLineType.LINE_8, int shift = 0, Point offset = new Point())
        {
            int nContours = 1;
            double multiplier = Math.Pow(2, shift);

            IntPtr[] ppts = new IntPtr[nContours];
            int[] pts_npts = new int[nContours];
            var pts_array = new List<GCHandle>();             // List of pinned arrays. We need to upin them.

            pts_npts[0] = pts.Count;
            Int32Point[] pts_tmp = new Int32Point[pts.Count];

            for (int i = 0; i < pts.Count; i++)
            {
                int x = (int)Math.Round(pts[i].X * multiplier);
                int y = (int)Math.Round(pts[i].Y * multiplier);
                pts_tmp[i] = new Int32Point(x, y);
            }

            var pinnedArray = GCHandle.Alloc(pts_tmp, GCHandleType.Pinned);
            pts_array.Add(pinnedArray);
            ppts[0] = pinnedArray.AddrOfPinnedObject();

            FillPoly_8u_C1R(pDst, dstStep, dstSize, ppts, pts_npts, nContours, color, lineType, shift, new Int32Point((int)Math.Round(offset.X * multiplier), (int)Math.Round(offset.Y * multiplier)));

            for (int iArray = 0; iArray < nContours; iArray++)
            {
                pts_array[iArray].Free();
            }
        }

        /// <summary>
        /// isClosed comes before color. There is no offset argument, so points are used exactly as
        /// given after fixed-point scaling.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void Polylines_8u_C1R(IntPtr pDst, int dstStep, Int32Size dstSize,
            [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)] IntPtr[] pts,
            [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 5)] int[] npts, int contours, bool isClosed, byte color, int thickness, int lineType, int shift);

        /// <summary>
        /// Draws one polyline: the points are scaled by 2^shift, pinned, passed on and then
        /// unpinned. Here color precedes isClosed, the reverse of the extern's order.
        /// </summary>
        public static void Polylines_8u_C1R(IntPtr pDst, int dstStep, Int32Size dstSize, IList<Point> pts, byte color, bool isClosed, int thickness,
            int lineType = (int)CvLineType.LINE_8, int shift = 0)
        {
            int nContours = 1;
            double multiplier = Math.Pow(2, shift);

            IntPtr[] ppts = new IntPtr[nContours];
            int[] pts_npts = new int[nContours];
            var pts_array = new List<GCHandle>();             // List of pinned arrays. We need to upin them.

            pts_npts[0] = pts.Count;
            Int32Point[] pts_tmp = new Int32Point[pts.Count];

            for (int i = 0; i < pts.Count; i++)
            {
                int x = (int)Math.Round(pts[i].X * multiplier);
                int y = (int)Math.Round(pts[i].Y * multiplier);
                pts_tmp[i] = new Int32Point(x, y);
            }

            var pinnedArray = GCHandle.Alloc(pts_tmp, GCHandleType.Pinned);
            pts_array.Add(pinnedArray);
            ppts[0] = pinnedArray.AddrOfPinnedObject();

            // The wrapper's (color, isClosed) pair is forwarded as (isClosed, color) to match the
            // extern.
            Polylines_8u_C1R(pDst, dstStep, dstSize, ppts, pts_npts, nContours, isClosed, color, thickness, lineType, shift);

            for (int iArray = 0; iArray < nContours; iArray++)
            {
                pts_array[iArray].Free();
            }
        }

        #endregion

        #region Fill Circle

        /// <summary>
        /// Center and radius are integers, and color is a float value.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void FillCircle_32f_C1R(IntPtr pDst, int dstStep, Int32Size dstSize, Int32Point center, int radius, float color);

        /// <summary>
        /// thickness defaults to -1, lineType to LINE_8 cast to int, and shift to 0.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void Circle_8u_C1R(IntPtr pDst, int dstStep, Int32Size dstSize, Int32Point center, int radius, byte color, int thickness = -1, int lineType = (int)CvLineType.LINE_8, int shift = 0);

        /// <summary>
        /// Same defaults as Circle_8u_C1R, with a rectangle instead of a center and radius.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void Rectangle_8u_C1R(IntPtr pDst, int dstStep, Int32Size dstSize, Int32Rect rect, byte color, int thickness = -1, int lineType = (int)CvLineType.LINE_8, int shift = 0);
        #endregion

        #region Poisson image editing

        /// <summary>
        /// The source, destination, mask and blend buffers each have a step but share roiSize;
        /// flags crosses as its enum integer value.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void SeamlessClone_8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IntPtr pMask, int maskStep, IntPtr pBlend, int blendStep, Int32Size roiSize, SeamlessCloneFlags flags);

        /// <summary>
        /// No blend buffer is passed, and pSrcDst is the only destination-side image.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void SeamlessClone_8u_C3IR(IntPtr pSrc, int srcStep, IntPtr pSrcDst, int srcDstStep, IntPtr pMask, int maskStep, Int32Size roiSize, SeamlessCloneFlags flags);

        /// <summary>
        /// Source and destination carry their own sizes, and p is an integer position passed by
        /// value.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void NormalClone_8u_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, IntPtr pMask, int maskStep, Int32Point p, IntPtr pBlend, int blendStep, SeamlessCloneFlags flags);

        /// <summary>
        /// The mask carries its own size, and red_mul, green_mul and blue_mul are three separate
        /// float factors.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void ColorChange_8u_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pMask, Int32Size maskSize, int maskStep,
            IntPtr pDst, int dstStep, float red_mul, float green_mul, float blue_mul);

        /// <summary>
        /// alpha and beta default to 0.2 and 0.4.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void IlluminationChange_8u_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pMask, Int32Size maskSize, int maskStep,
            IntPtr pDst, int dstStep, float alpha = 0.2f, float beta = 0.4f);

        /// <summary>
        /// lowThreshold and highThreshold default to 30 and 45, and kernelSize to 3.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void TextureFlattening_8u_C3R(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pMask, Int32Size maskSize, int maskStep,
            IntPtr pDst, int dstStep, float lowThreshold = 30f, float highThreshold = 45f, int kernelSize = 3);

        #endregion

        #region Saliency

        /// <summary>
        /// Takes only two pointers plus connectivity and ltype, with no size or step, so this call
        /// does not describe buffer dimensions; the native int result is returned unchanged.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ConnectedComponents(IntPtr pSrc, IntPtr pDst, int connectivity, int ltype);

        /// <summary>
        /// The saliency declarations share one layout: source and destination pointers, their steps
        /// and one shared size. The name suffix alone selects the native entry point.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int StaticSaliencyFineGrained_8u_AC4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size size);

        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int StaticSaliencyFineGrained_8u_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size size);

        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int StaticSaliencyFineGrained_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size size);

        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int StaticSaliencySpectralResidual_8u_AC4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size size);

        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int StaticSaliencySpectralResidual_8u_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size size);

        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int StaticSaliencySpectralResidual_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size size);

        /// <summary>
        /// Same layout as the entries above; these differ only in the entry point bound.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int StaticSaliencyFineGrained_8u32f_AC4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size size);

        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int StaticSaliencyFineGrained_8u32f_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size size);

        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int StaticSaliencyFineGrained_8u32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size size);

        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int StaticSaliencySpectralResidual_8u32f_AC4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size size);

        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int StaticSaliencySpectralResidual_8u32f_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size size);

        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int StaticSaliencySpectralResidual_8u32f_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size size);

        /// <summary>
        /// Separate source and destination buffers over one size; returns the native int result.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int SaliencyToBinaryMap_32f8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size size);

        /// <summary>
        /// Unlike its neighbours, returns nothing.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void StaticSaliencyMBD_8u_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Size size);

        /// <summary>
        /// Takes a single buffer with its step and size and returns nothing.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void SaliencyToBinaryMap_8u_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Size size);

        #endregion

        #region SLIC
        /// <summary>
        /// Source, label destination and contour buffers each have their own step. Every tuning
        /// argument is required, and the three bools cross as 4-byte values.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int SLIC_8u32s_C3C1R(
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            IntPtr pContour, int contourStep,
            Int32Size size, int n_segments, int region_size, float sigma, float compactness, int max_iter, int min_size,
            bool convert2lab, bool enforce_connectivity, bool slic_zero);

        #endregion
        #region LBP

        /// <summary>
        /// mode, rad and neighbors are plain required ints; source and destination share roiRect.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void LBP(
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect, int mode,
            int rad, int neighbors);

        /// <summary>
        /// Adds numPatterns, gridX, gridY and overlap to the usual buffer and region arguments.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void spatial_histogram(
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect, int numPatterns,
            int gridX, int gridY, int overlap);

        /// <summary>
        /// Same buffers and region as spatial_histogram, without the grid arguments.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void histogram(
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect, int numPatterns);

        /// <summary>
        /// Reads two buffers over one roiRect and returns a double.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern double chi_square(
            IntPtr pSrc, int srcStep,
            IntPtr pDst, int dstStep,
            Int32Rect roiRect);

        #endregion

        #region Matting

        /// <summary>
        /// Source, trimap and alpha buffers each have a step and share size; returns a double.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern double SharedMatting_8u_C3(IntPtr pSrc, int srcStep, IntPtr pTrimap, int trimapStep, IntPtr pAlpha, int alphaStep, Int32Size size);

        /// <summary>
        /// max_tiles defaults to int.MaxValue, iters to 5 and gfRadius to 10.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern double FastGlobalMatting(IntPtr pSrc, int srcStep, IntPtr pTrimap, int trimapStep, IntPtr pAlpha, int alphaStep, Int32Size size, int iters = 5, int max_tiles = int.MaxValue, int gfRadius = 10);

        /// <summary>
        /// Uses a rectangle rather than a size. gfRadius defaults to 10, gfEpsilon to 1e-4,
        /// expansionIters to 9 and expansionErode to 2.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern double GlobalMatting_8u_C3(IntPtr pSrc, int srcStep, IntPtr pTrimap, int trimapStep, IntPtr pAlpha, int alphaStep, Int32Rect roiRect, int gfRadius = 10,
            double gfEpsilon = 1e-4, int expansionIters = 9, int expansionErode = 2);

        /// <summary>
        /// iterations and erode default to 9 and 2, the same values as GlobalMatting_8u_C3's
        /// expansion defaults.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern double ExpansionOfKnownRegions_8u_C3C1R(IntPtr pSrc, int srcStep, IntPtr pTrimap, int trimapStep, Int32Size size, int iterations = 9, int erode = 2);

        #endregion

        #region Hough Transform

        /// <summary>
        /// pLines and lineCount are passed by reference, so the native call can write back a buffer
        /// address and an element count for the caller to read after return. max_theta defaults to
        /// Math.PI.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void HoughLines_8u32f_C1C2R(
            IntPtr pEdges, int edgeStep,
            ref IntPtr pLines, ref int lineCount,
            Int32Size size,
            double rho, double theta, int threshold,
            double srn = 0, double stn = 0, double min_theta = 0, double max_theta = Math.PI);


        /// <summary>
        /// Uses the same by-reference pLines and lineCount pattern as HoughLines_8u32f_C1C2R.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void HoughLinesP_8u32i_C1C4R(
            IntPtr pEdges, int edgeStep,
            ref IntPtr pLines, ref int lineCount,
            Int32Size size,
            double rho, double theta, int threshold,
            double minLineLength = 0, double maxLineGap = 0);

        #endregion

        #region Memory management

        /// <summary>
        /// Only the address crosses the boundary and nothing on the managed side records what it
        /// points to. The caller decides whether a given pointer goes to Delete or DeleteArray.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void Delete(IntPtr ptr);

        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void DeleteArray(IntPtr ptr);

        #endregion

        #region Perspective Transformation
        /// <summary>
        /// double[,] is marshaled as one contiguous row-major block, so coeffs must already have
        /// the shape the native side fills.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void GetPerspectiveTransform(float2[] src,
            float2[] dst,
            double[,] coeffs);
        #endregion

        #region GrabCut

        /// <summary>
        /// The model buffers are raw float pointers, so in unsafe code they must be pinned or
        /// stack-allocated for the whole call; threshold defaults to 128.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern unsafe void InitGMMs_32f_C3R(IntPtr pImg, int imgStep, IntPtr pMask, int maskStep, Int32Rect roiRect, float* pBgdModel, int bgdK, float* pFgdModel, int fgdK, byte threshold = 128);
        #endregion

        #region Connected components with basic statistics
        /// <summary>
        /// Stats and centroids come back through ref IntPtr. connectivity defaults to CONN_8C cast
        /// to int, and ltype to 4, which equals CV_32S in this class.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ConnectedComponentsWithStats_C1R(IntPtr pSrc, int srcStep, IntPtr pLabel, int labelStep, Int32Rect roiRect,
            ref IntPtr pStats, ref IntPtr pCentroids, int connectivity = (int)ConnectivityType.CONN_8C, int ltype = 4);
        #endregion

        #region Line Segment Detector
        /// <summary>
        /// Data variant: pLines, pWidth, pPrec and pNfa are each passed by reference along with
        /// lineCount. Every tuning default is identical across all six LSD declarations.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void LSD_Data_8u_C1R(IntPtr pSrc, int srcStep, Int32Size size, ref IntPtr pLines, ref int lineCount, ref IntPtr pWidth, ref IntPtr pPrec, ref IntPtr pNfa,
            LineSegmentDetectorModes _refine = LineSegmentDetectorModes.LSD_REFINE_STD, double _scale = 0.8, double _sigma_scale = 0.6, double _quant = 2.0,
            double _ang_th = 22.5, double _log_eps = 0.0, double _density_th = 0.7, int _n_bins = 1024);

        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void LSD_Data_16u_C1R(IntPtr pSrc, int srcStep, Int32Size size, ref IntPtr pLines, ref int lineCount, ref IntPtr pWidth, ref IntPtr pPrec, ref IntPtr pNfa,
            LineSegmentDetectorModes _refine = LineSegmentDetectorModes.LSD_REFINE_STD, double _scale = 0.8, double _sigma_scale = 0.6, double _quant = 2.0,
            double _ang_th = 22.5, double _log_eps = 0.0, double _density_th = 0.7, int _n_bins = 1024);

        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void LSD_Data_32f_C1R(IntPtr pSrc, int srcStep, Int32Size size, ref IntPtr pLines, ref int lineCount, ref IntPtr pWidth, ref IntPtr pPrec, ref IntPtr pNfa,
            LineSegmentDetectorModes _refine = LineSegmentDetectorModes.LSD_REFINE_STD, double _scale = 0.8, double _sigma_scale = 0.6, double _quant = 2.0,
            double _ang_th = 22.5, double _log_eps = 0.0, double _density_th = 0.7, int _n_bins = 1024);

        /// <summary>
        /// Lines-only variant: only pLines and lineCount are passed by reference.
        /// </summary>
        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void LSD_8u_C1R(IntPtr pSrc, int srcStep, Int32Size size, ref IntPtr pLines, ref int lineCount,
            LineSegmentDetectorModes _refine = LineSegmentDetectorModes.LSD_REFINE_STD, double _scale = 0.8, double _sigma_scale = 0.6, double _quant = 2.0,
            double _ang_th = 22.5, double _log_eps = 0.0, double _density_th = 0.7, int _n_bins = 1024);

        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void LSD_16u_C1R(IntPtr pSrc, int srcStep, Int32Size size, ref IntPtr pLines, ref int lineCount,
            LineSegmentDetectorModes _refine = LineSegmentDetectorModes.LSD_REFINE_STD, double _scale = 0.8, double _sigma_scale = 0.6, double _quant = 2.0,
            double _ang_th = 22.5, double _log_eps = 0.0, double _density_th = 0.7, int _n_bins = 1024);

        [DllImport("Telranix.SolneVo.Imaging.OpenCV.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern void LSD_32f_C1R(IntPtr pSrc, int srcStep, Int32Size size, ref IntPtr pLines, ref int lineCount,
            LineSegmentDetectorModes _refine = LineSegmentDetectorModes.LSD_REFINE_STD, double _scale = 0.8, double _sigma_scale = 0.6, double _quant = 2.0,
            double _ang_th = 22.5, double _log_eps = 0.0, double _density_th = 0.7, int _n_bins = 1024);

        #endregion

        #region OpenCV style definations and macroses

        /// <summary>
        /// Masks the depth to its low three bits and adds channels minus one shifted above them, so
        /// CV_MAKETYPE(CV_32F, 3) = 5 + (2 &lt;&lt; 3) = 21. A cn below 1 gives a negative code; cn
        /// 0 with CV_8U yields -8.
        /// </summary>
        public static int CV_MAKETYPE(int depth, int cn)
        {
            return (CV_MAT_DEPTH(depth) + ((cn - 1) << CV_CN_SHIFT));
        }

        /// <summary>
        /// Each property recomputes its code on every access; for 8-bit unsigned, channels 1 to 4
        /// give 0, 8, 16 and 24.
        /// </summary>
        public static int CV_8UC1
        {
            get { return CV_MAKETYPE(CV.CV_8U, 1); }
        }
        public static int CV_8UC2
        {
            get { return CV_MAKETYPE(CV.CV_8U, 2); }
        }
        public static int CV_8UC3
        {
            get { return CV_MAKETYPE(CV.CV_8U, 3); }
        }
        public static int CV_8UC4
        {
            get { return CV_MAKETYPE(CV.CV_8U, 4); }
        }

        /// <summary>
        /// Accepts any channel count; for example, CV_8UC(5) = 0 + (4 &lt;&lt; 3) = 32.
        /// </summary>
        public static int CV_8UC(int n)
        {
            return CV_MAKETYPE(CV.CV_8U, n);
        }

        /// <summary>
        /// Signed 8-bit codes for channels 1 to 4 are 1, 9, 17 and 25.
        /// </summary>
        public static int CV_8SC1
        {
            get { return CV_MAKETYPE(CV.CV_8S, 1); }
        }
        public static int CV_8SC2
        {
            get { return CV_MAKETYPE(CV.CV_8S, 2); }
        }
        public static int CV_8SC3
        {
            get { return CV_MAKETYPE(CV.CV_8S, 3); }
        }
        public static int CV_8SC4
        {
            get { return CV_MAKETYPE(CV.CV_8S, 4); }
        }

        public static int CV_8SC(int n)
        {
            return CV_MAKETYPE(CV.CV_8S, n);
        }

        /// <summary>
        /// Unsigned 16-bit codes for channels 1 to 4 are 2, 10, 18 and 26.
        /// </summary>
        public static int CV_16UC1
        {
            get { return CV_MAKETYPE(CV.CV_16U, 1); }
        }
        public static int CV_16UC2
        {
            get { return CV_MAKETYPE(CV.CV_16U, 2); }
        }
        public static int CV_16UC3
        {
            get { return CV_MAKETYPE(CV.CV_16U, 3); }
        }
        public static int CV_16UC4
        {
            get { return CV_MAKETYPE(CV.CV_16U, 4); }
        }

        public static int CV_16UC(int n)
        {
            return CV_MAKETYPE(CV.CV_16U, n);
        }

        /// <summary>
        /// Signed 16-bit codes for channels 1 to 4 are 3, 11, 19 and 27.
        /// </summary>
        public static int CV_16SC1
        {
            get { return CV_MAKETYPE(CV.CV_16S, 1); }
        }
        public static int CV_16SC2
        {
            get { return CV_MAKETYPE(CV.CV_16S, 2); }
        }
        public static int CV_16SC3
        {
            get { return CV_MAKETYPE(CV.CV_16S, 3); }
        }
        public static int CV_16SC4
        {
            get { return CV_MAKETYPE(CV.CV_16S, 4); }
        }

        public static int CV_16SC(int n)
        {
            return CV_MAKETYPE(CV.CV_16S, n);
        }

        /// <summary>
        /// Signed 32-bit codes for channels 1 to 4 are 4, 12, 20 and 28.
        /// </summary>
        public static int CV_32SC1
        {
            get { return CV_MAKETYPE(CV.CV_32S, 1); }
        }
        public static int CV_32SC2
        {
            get { return CV_MAKETYPE(CV.CV_32S, 2); }
        }
        public static int CV_32SC3
        {
            get { return CV_MAKETYPE(CV.CV_32S, 3); }
        }
        public static int CV_32SC4
        {
            get { return CV_MAKETYPE(CV.CV_32S, 4); }
        }

        public static int CV_32SC(int n)
        {
            return CV_MAKETYPE(CV.CV_32S, n);
        }

        /// <summary>
        /// 32-bit float codes for channels 1 to 4 are 5, 13, 21 and 29.
        /// </summary>
        public static int CV_32FC1
        {
            get { return CV_MAKETYPE(CV.CV_32F, 1); }
        }
        public static int CV_32FC2
        {
            get { return CV_MAKETYPE(CV.CV_32F, 2); }
        }
        public static int CV_32FC3
        {
            get { return CV_MAKETYPE(CV.CV_32F, 3); }
        }
        public static int CV_32FC4
        {
            get { return CV_MAKETYPE(CV.CV_32F, 4); }
        }

        public static int CV_32FC(int n)
        {
            return CV_MAKETYPE(CV.CV_32F, n);
        }

        /// <summary>
        /// 64-bit float codes for channels 1 to 4 are 6, 14, 22 and 30.
        /// </summary>
        public static int CV_64FC1
        {
            get { return CV_MAKETYPE(CV.CV_64F, 1); }
        }
        public static int CV_64FC2
        {
            get { return CV_MAKETYPE(CV.CV_64F, 2); }
        }
        public static int CV_64FC3
        {
            get { return CV_MAKETYPE(CV.CV_64F, 3); }
        }
        public static int CV_64FC4
        {
            get { return CV_MAKETYPE(CV.CV_64F, 4); }
        }

        public static int CV_64FC(int n)
        {
            return CV_MAKETYPE(CV.CV_64F, n);
        }

        /// <summary>
        /// Keeps only the depth bits; for example, 21 &amp; 7 = 5.
        /// </summary>
        public static int CV_MAT_DEPTH(int flags)
        {
            return ((flags) & CV_MAT_DEPTH_MASK);
        }

        /// <summary>
        /// (512 - 1) &lt;&lt; 3 = 4088, the nine bits just above the depth field.
        /// </summary>
        public static int CV_MAT_CN_MASK
        {
            get { return ((CV_CN_MAX - 1) << CV_CN_SHIFT); }
        }

        /// <summary>
        /// Reverses the channel part of CV_MAKETYPE: 21 &amp; 4088 = 16, 16 &gt;&gt; 3 = 2, plus 1
        /// gives 3. The code -8 produced by cn 0 decodes to 512.
        /// </summary>
        public static int CV_MAT_CN(int flags)
        {
            return (((flags & CV_MAT_CN_MASK) >> CV_CN_SHIFT) + 1);
        }

        /// <summary>
        /// 8 × 512 - 1 = 4095, the twelve bits covering depth and channels together.
        /// </summary>
        public static int CV_MAT_TYPE_MASK
        {
            get { return (CV_DEPTH_MAX * CV_CN_MAX - 1); }
        }

        /// <summary>
        /// Strips flag bits above bit 11, so 21 | 16384 gives back 21.
        /// </summary>
        public static int CV_MAT_TYPE(int flags)
        {
            return ((flags) & CV_MAT_TYPE_MASK);
        }

        public static int CV_MAT_CONT_FLAG_SHIFT
        {
            get { return 14; }
        }

        /// <summary>
        /// 1 &lt;&lt; 14 = 16384, a bit outside CV_MAT_TYPE_MASK.
        /// </summary>
        public static int CV_MAT_CONT_FLAG
        {
            get { return (1 << CV_MAT_CONT_FLAG_SHIFT); }
        }

        /// <summary>
        /// Returns an int, not a bool: 16384 when the flag is set and 0 otherwise, so test the
        /// result with != 0.
        /// </summary>
        public static int CV_IS_MAT_CONT(int flags)
        {
            return ((flags) & CV_MAT_CONT_FLAG);
        }

        /// <summary>
        /// Evaluates the same expression as CV_IS_MAT_CONT.
        /// </summary>
        public static int CV_IS_CONT_MAT(int flags)
        {
            return ((flags) & CV_MAT_CONT_FLAG);
        }

        public static int CV_SUBMAT_FLAG_SHIFT
        {
            get { return 15; }
        }

        /// <summary>
        /// 1 &lt;&lt; 15 = 32768, the bit just above the continuity flag.
        /// </summary>
        public static int CV_SUBMAT_FLAG
        {
            get { return (1 << CV_SUBMAT_FLAG_SHIFT); }
        }

        /// <summary>
        /// Reads a four-bit field from a packed constant. The masked depth (0 to 7) times 4 gives
        /// the shift, because multiplication binds tighter than &gt;&gt;, and &amp; 15 keeps that
        /// field. The channel count plays no part.
        /// </summary>
        public static int CV_ELEM_SIZE1(int type)
        {
            return (((1212424721 >> CV_MAT_DEPTH(type) * 4) & 15));
        }

        // returns the number of bytes per pixel
        public static int CV_ELEM_SIZE(int type)
        {
            // Takes a two-bit exponent k from a second packed constant, shifted by depth × 2 and
            // masked with 3. It then returns channels << k, that is channels × 2^k with k from 0
            // to 3.
            return (CV_MAT_CN(type) << ((47696 >> CV_MAT_DEPTH(type) * 2) & 3));
        }
        #endregion

        #region OpenCV Enumerations
        /// <summary>
        /// Passed to Threshold_32f_C1R as its integer value.
        /// </summary>
        public enum ThresholdTypes
        {
            BINARY = 0,
            BINARY_INV = 1,
            TRUNC = 2,
            TOZERO = 3,
            TOZERO_INV = 4,
            /// <summary>
            /// MASK = 7 covers the low three bits, which hold the base types 0 to 4.
            /// </summary>
            MASK = 7,
            /// <summary>
            /// OTSU and TRIANGLE use their own bits, 8 and 16, so OR-ing one with a base type keeps
            /// both recoverable. For example, BINARY_INV | OTSU = 9, and 9 &amp; MASK = 1.
            /// </summary>
            OTSU = 8,
            TRIANGLE = 16
        };
        #endregion
    }
}
