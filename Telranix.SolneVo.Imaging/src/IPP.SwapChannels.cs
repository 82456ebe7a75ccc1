/*
 * Wraps IPP imaging routines in a static partial class with three jobs: composite pixel
 * conversions, resize helpers and format bookkeeping. The static constructor sets the thread
 * count, runs initialization and records the resulting statuses and CPU feature flags, which
 * read-only properties expose instead of throwing. Each composite method chains two IPP calls over
 * the same buffers, runs the second only when the first returns ippStsNoErr, and returns the
 * status that ended the chain. Extension methods translate between WPF PixelFormat and IppFormat
 * and derive sizes, channel counts and data types per format. The histogram helpers return managed
 * arrays that an IPP call fills through a pinned handle.
 */
namespace Telranix.SolneVo.Imaging
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Media;

    public static partial class IPP
    {
        /// <summary>
        /// Runs once, before the first use of any IPP member in any part of this partial class, so
        /// every wrapper sees the thread setting and initialization already applied. Failures are
        /// not thrown here; they are kept in the status fields for callers to inspect through
        /// InitStatus and GetCpuFeaturesStatus.
        /// </summary>
        static IPP()
        {
            s_Entries = new List<string>();
            // The thread count is set before Init, so initialization and every later call start
            // with a single-threaded setting.
            SetNumThreads(1);
            s_InitStatus = Init();
            // Starts at zero, so if GetCpuFeatures fails without writing its out value, CPUID
            // holds an empty flag set rather than leftover data.
            ulong cpuFeatures = 0UL;
            s_GetCpuFeaturesStatus = GetCpuFeatures(out cpuFeatures);
            // The raw 64-bit feature mask is cast straight into the IppCPUID enum and is not
            // validated against its declared members.
            s_CPUID = (IppCPUID)cpuFeatures;
        }

        /// <summary>
        /// Processes a region of a 4-channel 16u image into a 4-channel 32f destination in two
        /// steps, using a temporary single-channel 32f image as the bridge. The copy step runs only
        /// when the scale step succeeds, and the temporary image is disposed by the using block on
        /// every exit path, including a failing status.
        /// </summary>
        public static IppStatus Scale_16u32f_C4CR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            // The temporary buffer is sized to the ROI only, not to the full source, so its memory
            // cost follows the region rather than the whole image.
            using (IppImage image = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_32f_C1, default(Int32Thickness), true, "1"))
            {
                // The same roiRect is used for the source and for the ROI-sized temporary image,
                // so the temporary pointer is moved back by the ROI origin. For example, with
                // roiRect (10, 20, 64, 32) the pointer starts at (-10, -20), and an offset of (10,
                // 20) from it reaches the temporary image's first pixel.
                IppStatus ret = IPP.Scale_16u32f_C4C1R(pSrc, srcStep, image[-roiRect.X, -roiRect.Y], image.Stride, roiRect);
                if (ret == IppStatus.ippStsNoErr)
                {
                    // Reads from the same shifted address that the scale step wrote, so roiRect
                    // selects the same temporary pixels and writes them to the matching region of
                    // pDst.
                    ret = IPP.Copy_32f_C1C4R(image[-roiRect.X, -roiRect.Y], image.Stride, pDst, dstStep, roiRect);
                }
                return ret;
            }
        }

        /// <summary>
        /// Same two-step pattern as the 16u-to-32f variant, with an 8u single-channel temporary
        /// between the scale and the copy into the 4-channel 8u destination.
        /// </summary>
        public static IppStatus Scale_16u8u_C4CR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage image = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C1, default(Int32Thickness), true, "1"))
            {
                IppStatus ret = IPP.Scale_16u8u_C4C1R(pSrc, srcStep, image[-roiRect.X, -roiRect.Y], image.Stride, roiRect);
                if (ret == IppStatus.ippStsNoErr)
                {
                    ret = IPP.Copy_8u_C1C4R(image[-roiRect.X, -roiRect.Y], image.Stride, pDst, dstStep, roiRect);
                }
                return ret;
            }
        }


        /// <summary>
        /// Same two-step pattern with a 32f source and an 8u single-channel temporary; no value
        /// range is passed here, unlike the 3- and 4-channel 32f-to-8u swap methods below.
        /// </summary>
        public static IppStatus Scale_32f8u_C4CR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage image = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C1, default(Int32Thickness), true, "1"))
            {
                IppStatus ret = IPP.Scale_32f8u_C4C1R(pSrc, srcStep, image[-roiRect.X, -roiRect.Y], image.Stride, roiRect);
                if (ret == IppStatus.ippStsNoErr)
                {
                    ret = IPP.Copy_8u_C1C4R(image[-roiRect.X, -roiRect.Y], image.Stride, pDst, dstStep, roiRect);
                }
                return ret;
            }
        }

        /// <summary>
        /// Same two-step pattern with a 32f source and a 16u single-channel temporary, copied into
        /// the 16u 4-channel destination.
        /// </summary>
        public static IppStatus Scale_32f16u_C4CR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage image = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_16u_C1, default(Int32Thickness), true, "1"))
            {
                IppStatus ret = IPP.Scale_32f16u_C4C1R(pSrc, srcStep, image[-roiRect.X, -roiRect.Y], image.Stride, roiRect);
                if (ret == IppStatus.ippStsNoErr)
                {
                    ret = IPP.Copy_16u_C1C4R(image[-roiRect.X, -roiRect.Y], image.Stride, pDst, dstStep, roiRect);
                }
                return ret;
            }
        }

        /// <summary>
        /// Converts the source into pDst first and then reorders channels in place in pDst, so
        /// dstOrder must be valid for the destination's 3-channel 16u layout. In IPP's convention,
        /// dstOrder names the source channel for each output channel, so {2, 1, 0} turns RGB into
        /// BGR. If the conversion fails, pDst is left partly or fully converted and unswapped.
        /// </summary>
        public static IppStatus SwapChannels_8u16u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        {
            IppStatus ret = IPP.Scale_8u16u_C3R(pSrc, srcStep, pDst, dstStep, roiRect);
            if (ret == IppStatus.ippStsNoErr)
            {
                ret = IPP.SwapChannels_16u_C3IR(pDst, dstStep, roiRect, dstOrder);
            }
            return ret;
        }

        /// <summary>
        /// Narrowing to 8u uses the accurate algorithm hint; the in-place swap then works on the 8u
        /// result in pDst.
        /// </summary>
        public static IppStatus SwapChannels_16u8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        {
            IppStatus ret = IPP.Scale_16u8u_C3R(pSrc, srcStep, pDst, dstStep, roiRect, IppHintAlgorithm.ippAlgHintAccurate);
            if (ret == IppStatus.ippStsNoErr)
            {
                ret = IPP.SwapChannels_8u_C3IR(pDst, dstStep, roiRect, dstOrder);
            }
            return ret;
        }

        /// <summary>
        /// The two floats give the output range, so 8u values 0 to 255 map onto 0.0 to 1.0 before
        /// the 32f channels are reordered in place.
        /// </summary>
        public static IppStatus SwapChannels_8u32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        {
            IppStatus ret = IPP.Scale_8u32f_C3R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
            if (ret == IppStatus.ippStsNoErr)
            {
                ret = IPP.SwapChannels_32f_C3IR(pDst, dstStep, roiRect, dstOrder);
            }
            return ret;
        }

        /// <summary>
        /// The range 0.0 to 1.0 is the input span that is mapped onto the 8u range; the swap then
        /// runs on the 8u result.
        /// </summary>
        public static IppStatus SwapChannels_32f8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        {
            IppStatus ret = IPP.Scale_32f8u_C3R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
            if (ret == IppStatus.ippStsNoErr)
            {
                ret = IPP.SwapChannels_8u_C3IR(pDst, dstStep, roiRect, dstOrder);
            }
            return ret;
        }

        /// <summary>
        /// Widening from 16u to 32f needs no range or hint arguments here; dstOrder applies to the
        /// 32f 3-channel result.
        /// </summary>
        public static IppStatus SwapChannels_16u32f_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        {
            IppStatus ret = IPP.Scale_16u32f_C3R(pSrc, srcStep, pDst, dstStep, roiRect);
            if (ret == IppStatus.ippStsNoErr)
            {
                ret = IPP.SwapChannels_32f_C3IR(pDst, dstStep, roiRect, dstOrder);
            }
            return ret;
        }

        /// <summary>
        /// Converts 32f to 16u without explicit range arguments, then swaps the 16u 3-channel
        /// result in place.
        /// </summary>
        public static IppStatus SwapChannels_32f16u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        {
            IppStatus ret = IPP.Scale_32f16u_C3R(pSrc, srcStep, pDst, dstStep, roiRect);
            if (ret == IppStatus.ippStsNoErr)
            {
                ret = IPP.SwapChannels_16u_C3IR(pDst, dstStep, roiRect, dstOrder);
            }
            return ret;
        }

        /// <summary>
        /// Four-channel form of the 8u-to-16u swap; dstOrder needs four entries because the
        /// in-place swap works on all four destination channels.
        /// </summary>
        public static IppStatus SwapChannels_8u16u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        {
            IppStatus ret = IPP.Scale_8u16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
            if (ret == IppStatus.ippStsNoErr)
            {
                ret = IPP.SwapChannels_16u_C4IR(pDst, dstStep, roiRect, dstOrder);
            }
            return ret;
        }

        /// <summary>
        /// Four-channel 16u-to-8u narrowing with the accurate hint, followed by a 4-channel
        /// in-place swap.
        /// </summary>
        public static IppStatus SwapChannels_16u8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        {
            IppStatus ret = IPP.Scale_16u8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, IppHintAlgorithm.ippAlgHintAccurate);
            if (ret == IppStatus.ippStsNoErr)
            {
                ret = IPP.SwapChannels_8u_C4IR(pDst, dstStep, roiRect, dstOrder);
            }
            return ret;
        }

        /// <summary>
        /// Maps 8u values onto 0.0 to 1.0 for all four channels, then reorders the four 32f
        /// channels in place.
        /// </summary>
        public static IppStatus SwapChannels_8u32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        {
            IppStatus ret = IPP.Scale_8u32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
            if (ret == IppStatus.ippStsNoErr)
            {
                ret = IPP.SwapChannels_32f_C4IR(pDst, dstStep, roiRect, dstOrder);
            }
            return ret;
        }

        /// <summary>
        /// Maps the 32f span 0.0 to 1.0 onto 8u for four channels, then swaps the four 8u channels
        /// in place.
        /// </summary>
        public static IppStatus SwapChannels_32f8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        {
            IppStatus ret = IPP.Scale_32f8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
            if (ret == IppStatus.ippStsNoErr)
            {
                ret = IPP.SwapChannels_8u_C4IR(pDst, dstStep, roiRect, dstOrder);
            }
            return ret;
        }

        /// <summary>
        /// Widens four 16u channels to 32f, then reorders them in place with a 4-channel dstOrder.
        /// </summary>
        public static IppStatus SwapChannels_16u32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        {
            IppStatus ret = IPP.Scale_16u32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
            if (ret == IppStatus.ippStsNoErr)
            {
                ret = IPP.SwapChannels_32f_C4IR(pDst, dstStep, roiRect, dstOrder);
            }
            return ret;
        }

        /// <summary>
        /// Converts four 32f channels to 16u, then reorders them in place with a 4-channel
        /// dstOrder.
        /// </summary>
        public static IppStatus SwapChannels_32f16u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        {
            IppStatus ret = IPP.Scale_32f16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
            if (ret == IppStatus.ippStsNoErr)
            {
                ret = IPP.SwapChannels_16u_C4IR(pDst, dstStep, roiRect, dstOrder);
            }
            return ret;
        }

        /// <summary>
        /// The source is read as AC4 and the destination is written as 3 channels, so the alpha
        /// slot is dropped during conversion. The swap that follows is the 3-channel one, so
        /// dstOrder must index only three channels, for example {2, 1, 0}.
        /// </summary>
        public static IppStatus SwapChannels_8u16u_C4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        {
            IppStatus ret = IPP.Scale_8u16u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
            if (ret == IppStatus.ippStsNoErr)
            {
                ret = IPP.SwapChannels_16u_C3IR(pDst, dstStep, roiRect, dstOrder);
            }
            return ret;
        }

        /// <summary>
        /// Drops the alpha slot while narrowing 16u to 8u with the accurate hint, then reorders the
        /// three 8u channels in place.
        /// </summary>
        public static IppStatus SwapChannels_16u8u_C4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        {
            IppStatus ret = IPP.Scale_16u8u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect, IppHintAlgorithm.ippAlgHintAccurate);
            if (ret == IppStatus.ippStsNoErr)
            {
                ret = IPP.SwapChannels_8u_C3IR(pDst, dstStep, roiRect, dstOrder);
            }
            return ret;
        }

        /// <summary>
        /// Drops alpha and maps 8u onto 0.0 to 1.0, then reorders the three 32f channels in place.
        /// </summary>
        public static IppStatus SwapChannels_8u32f_C4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        {
            IppStatus ret = IPP.Scale_8u32f_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
            if (ret == IppStatus.ippStsNoErr)
            {
                ret = IPP.SwapChannels_32f_C3IR(pDst, dstStep, roiRect, dstOrder);
            }
            return ret;
        }

        /// <summary>
        /// Drops alpha and maps the 32f span 0.0 to 1.0 onto 8u, then reorders the three 8u
        /// channels in place.
        /// </summary>
        public static IppStatus SwapChannels_32f8u_C4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        {
            IppStatus ret = IPP.Scale_32f8u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
            if (ret == IppStatus.ippStsNoErr)
            {
                ret = IPP.SwapChannels_8u_C3IR(pDst, dstStep, roiRect, dstOrder);
            }
            return ret;
        }

        /// <summary>
        /// Drops alpha while widening 16u to 32f, then reorders the three 32f channels in place.
        /// </summary>
        public static IppStatus SwapChannels_16u32f_C4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        {
            IppStatus ret = IPP.Scale_16u32f_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
            if (ret == IppStatus.ippStsNoErr)
            {
                ret = IPP.SwapChannels_32f_C3IR(pDst, dstStep, roiRect, dstOrder);
            }
            return ret;
        }

        /// <summary>
        /// Drops alpha while converting 32f to 16u, then reorders the three 16u channels in place.
        /// </summary>
        public static IppStatus SwapChannels_32f16u_C4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, int[] dstOrder)
        {
            IppStatus ret = IPP.Scale_32f16u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
            if (ret == IppStatus.ippStsNoErr)
            {
                ret = IPP.SwapChannels_16u_C3IR(pDst, dstStep, roiRect, dstOrder);
            }
            return ret;
        }

        /// <summary>
        /// Adapts the rectangle-based API to the point-and-size form the underlying call takes. The
        /// destination region is split into its top-left corner and size, and the returned corner
        /// and size are joined back into srcRoi. antialiasing and numLobes default to 0 and 3 and
        /// are forwarded unchanged. The out values are assigned whatever status is returned, so
        /// callers should check the status before using them.
        /// </summary>
        public static IppStatus ResizeGetSrcRoi_8u(Int32Size srcSize, Int32Size dstSize, Int32Rect dstRoi, IppiInterpolationType interpolationType, out Int32Rect srcRoi, out Int32Thickness borderSize, uint antialiasing = 0, uint numLobes = 3)
        {
            IppStatus status = ippiResizeGetSrcRoi_8u(srcSize, dstSize, dstRoi.TopLeft(), dstRoi.Size(), interpolationType, out Int32Point srcRoiTL, out Int32Size srcRoiSize, out Int32Thickness borderSize_, antialiasing, numLobes);
            srcRoi = new Int32Rect(srcRoiTL.X, srcRoiTL.Y, srcRoiSize.Width, srcRoiSize.Height);
            borderSize = borderSize_;
            return status;
        }

        /// <summary>
        /// Identical to the 8u form but calls the 16u query; only the element type differs.
        /// </summary>
        public static IppStatus ResizeGetSrcRoi_16u(Int32Size srcSize, Int32Size dstSize, Int32Rect dstRoi, IppiInterpolationType interpolationType, out Int32Rect srcRoi, out Int32Thickness borderSize, uint antialiasing = 0, uint numLobes = 3)
        {
            IppStatus status = ippiResizeGetSrcRoi_16u(srcSize, dstSize, dstRoi.TopLeft(), dstRoi.Size(), interpolationType, out Int32Point srcRoiTL, out Int32Size srcRoiSize, out Int32Thickness borderSize_, antialiasing, numLobes);
            srcRoi = new Int32Rect(srcRoiTL.X, srcRoiTL.Y, srcRoiSize.Width, srcRoiSize.Height);
            borderSize = borderSize_;
            return status;
        }

        /// <summary>
        /// Identical to the 8u form but calls the 32f query.
        /// </summary>
        public static IppStatus ResizeGetSrcRoi_32f(Int32Size srcSize, Int32Size dstSize, Int32Rect dstRoi, IppiInterpolationType interpolationType, out Int32Rect srcRoi, out Int32Thickness borderSize, uint antialiasing = 0, uint numLobes = 3)
        {
            IppStatus status = ippiResizeGetSrcRoi_32f(srcSize, dstSize, dstRoi.TopLeft(), dstRoi.Size(), interpolationType, out Int32Point srcRoiTL, out Int32Size srcRoiSize, out Int32Thickness borderSize_, antialiasing, numLobes);
            srcRoi = new Int32Rect(srcRoiTL.X, srcRoiTL.Y, srcRoiSize.Width, srcRoiSize.Height);
            borderSize = borderSize_;
            return status;
        }

        /// <summary>
        /// Identical to the 8u form but calls the signed 16-bit query.
        /// </summary>
        public static IppStatus ResizeGetSrcRoi_16s(Int32Size srcSize, Int32Size dstSize, Int32Rect dstRoi, IppiInterpolationType interpolationType, out Int32Rect srcRoi, out Int32Thickness borderSize, uint antialiasing = 0, uint numLobes = 3)
        {
            IppStatus status = ippiResizeGetSrcRoi_16s(srcSize, dstSize, dstRoi.TopLeft(), dstRoi.Size(), interpolationType, out Int32Point srcRoiTL, out Int32Size srcRoiSize, out Int32Thickness borderSize_, antialiasing, numLobes);
            srcRoi = new Int32Rect(srcRoiTL.X, srcRoiTL.Y, srcRoiSize.Width, srcRoiSize.Height);
            borderSize = borderSize_;
            return status;
        }

        /// <summary>
        /// Gives one step down a fixed chain: Lanczos to Cubic, Cubic to Linear, and Linear or any
        /// other unlisted type to Nearest. Nearest is the end of the chain, so it reports false.
        /// For example, a caller retrying from ippLanczos gets Cubic, Linear and Nearest in turn,
        /// and the fourth call returns false.
        /// </summary>
        public static bool TryGetFallbackInterpolation(IppiInterpolationType type, out IppiInterpolationType fallbackValue)
        {
            // Checked before the switch so that Nearest ends the chain instead of mapping back to
            // itself through the default case with true.
            if (type == IppiInterpolationType.ippNearest)
            {
                fallbackValue = IppiInterpolationType.ippNearest;
                return false;
            }
            switch (type)
            {
                case IppiInterpolationType.ippCubic:
                    fallbackValue = IppiInterpolationType.ippLinear;
                    break;
                case IppiInterpolationType.ippLanczos:
                    fallbackValue = IppiInterpolationType.ippCubic;
                    break;
                // Any type not named above, including Linear, falls back straight to Nearest.
                default:
                    fallbackValue = IppiInterpolationType.ippNearest;
                    break;
            }
            return true;
        }

        /// <summary>
        /// Unpacks the source image's buffer, size, stride and format and forwards them with every
        /// other argument unchanged. The source format is passed as the format for both images, so
        /// pDst must use the same layout as src. valueB and valueC default to one third each and
        /// numLobes to 3; the border defaults to replication.
        /// </summary>
        public static IppStatus Resize(IppImage src, IntPtr pDst, Int32Size dstSize, int dstStep, Int32Rect dstRoi, IppiInterpolationType interpolation, float valueB = 1f / 3f, float valueC = 1f / 3f, int numLobes = 3, IppiBorderType border = IppiBorderType.ippBorderRepl)
        {
            return IPP.Resize(src.Buffer, src.Size, src.Stride, pDst, dstSize, dstStep, src.Format, dstRoi, interpolation, valueB, valueC, numLobes, border);
        }

        /// <summary>
        /// Holds the status recorded by the static constructor's Init call; it is fixed for the
        /// life of the process.
        /// </summary>
        public static IppStatus InitStatus
        {
            get { return s_InitStatus; }
        }

        /// <summary>
        /// Holds the status of the CPU feature query; if it is not ippStsNoErr, CPUID came from an
        /// unwritten zero mask.
        /// </summary>
        public static IppStatus GetCpuFeaturesStatus
        {
            get { return s_GetCpuFeaturesStatus; }
        }

        /// <summary>
        /// Holds the feature mask captured once at type initialization.
        /// </summary>
        public static IppCPUID CPUID
        {
            get { return s_CPUID; }
        }

        /// <summary>
        /// Maps WPF pixel formats onto the element type and channel layout only. Several inputs
        /// collapse to one result, so the mapping loses information: Bgr24 and Rgb24 both give
        /// 8u_C3, and Bgra32 and Pbgra32 both give 8u_AC4, dropping channel order and
        /// premultiplication. Unlisted formats return IppFormat_Invalid rather than throwing.
        /// </summary>
        public static IppFormat GetIppFormat(this PixelFormat pixelFormat)
        {
            // Indexed8 is treated as one 8-bit channel, so palette indices are processed as plain
            // values and the color table is not part of the result.
            if (pixelFormat == PixelFormats.Indexed8)
            {
                return IppFormat.ippFormat_8u_C1;
            }
            if (pixelFormat == PixelFormats.Gray8)
            {
                return IppFormat.ippFormat_8u_C1;
            }
            if (pixelFormat == PixelFormats.Bgr24)
            {
                return IppFormat.ippFormat_8u_C3;
            }
            if (pixelFormat == PixelFormats.Rgb24)
            {
                return IppFormat.ippFormat_8u_C3;
            }
            if (pixelFormat == PixelFormats.Bgr32)
            {
                return IppFormat.ippFormat_8u_C4;
            }
            if (pixelFormat == PixelFormats.Bgra32)
            {
                return IppFormat.ippFormat_8u_AC4;
            }
            if (pixelFormat == PixelFormats.Pbgra32)
            {
                return IppFormat.ippFormat_8u_AC4;
            }
            if (pixelFormat == PixelFormats.Gray16)
            {
                return IppFormat.ippFormat_16u_C1;
            }
            if (pixelFormat == PixelFormats.Rgb48)
            {
                return IppFormat.ippFormat_16u_C3;
            }
            if (pixelFormat == PixelFormats.Prgba64)
            {
                return IppFormat.ippFormat_16u_AC4;
            }
            if (pixelFormat == PixelFormats.Rgba64)
            {
                return IppFormat.ippFormat_16u_AC4;
            }
            if (pixelFormat == PixelFormats.Gray32Float)
            {
                return IppFormat.ippFormat_32f_C1;
            }
            // Rgb128Float maps to a plain 4-channel float layout, while the two alpha-bearing
            // float formats below map to AC4.
            if (pixelFormat == PixelFormats.Rgb128Float)
            {
                return IppFormat.ippFormat_32f_C4;
            }
            if (pixelFormat == PixelFormats.Prgba128Float)
            {
                return IppFormat.ippFormat_32f_AC4;
            }
            if (pixelFormat == PixelFormats.Rgba128Float)
            {
                return IppFormat.ippFormat_32f_AC4;
            }
            return IppFormat.IppFormat_Invalid;
        }

        /// <summary>
        /// The reverse mapping picks one WPF format per IppFormat, so round trips are not exact.
        /// Bgr24 becomes 8u_C3, which comes back as Rgb24 unless isBgr is true. Indexed8 comes back
        /// as Gray8, and Pbgra32 as Bgra32. isBgr affects only the 8u_C3 case.
        /// </summary>
        public static PixelFormat GetPixelFormat(this IppFormat pixelFormat, bool isBgr = false)
        {
            if (pixelFormat == IppFormat.ippFormat_8u_C1)
            {
                return PixelFormats.Gray8;
            }
            if (pixelFormat == IppFormat.ippFormat_8u_C3)
            {
                if (!isBgr)
                {
                    return PixelFormats.Rgb24;
                }
                return PixelFormats.Bgr24;
            }
            // 8u_C4 maps to Bgr32 whatever isBgr says.
            if (pixelFormat == IppFormat.ippFormat_8u_C4)
            {
                return PixelFormats.Bgr32;
            }
            if (pixelFormat == IppFormat.ippFormat_8u_AC4)
            {
                return PixelFormats.Bgra32;
            }
            if (pixelFormat == IppFormat.ippFormat_16u_C1)
            {
                return PixelFormats.Gray16;
            }
            if (pixelFormat == IppFormat.ippFormat_16u_C3)
            {
                return PixelFormats.Rgb48;
            }
            // Both 16u four-channel layouts give Rgba64, so C4 and AC4 cannot be told apart after
            // the round trip.
            if (pixelFormat == IppFormat.ippFormat_16u_C4)
            {
                return PixelFormats.Rgba64;
            }
            if (pixelFormat == IppFormat.ippFormat_16u_AC4)
            {
                return PixelFormats.Rgba64;
            }
            if (pixelFormat == IppFormat.ippFormat_32f_C1)
            {
                return PixelFormats.Gray32Float;
            }
            if (pixelFormat == IppFormat.ippFormat_32f_C4)
            {
                return PixelFormats.Rgb128Float;
            }
            if (pixelFormat == IppFormat.ippFormat_32f_AC4)
            {
                return PixelFormats.Rgba128Float;
            }
            // Unlike GetIppFormat, unmapped inputs throw. This covers every signed, 32s, complex
            // and 2-channel format, 32f_C3 and IppFormat_Invalid, and the message carries both
            // arguments.
            throw new NotSupportedException($"pixelFormat='{pixelFormat}' isBgr='{isBgr}'");
        }

        /// <summary>
        /// Returns the size of one channel element: 1 for 8u, 2 for 16u and 16s, and 4 for the
        /// 32-bit integer, float and complex formats listed. Invalid gives 0. Any value not listed
        /// also gives 4, through the final return.
        /// </summary>
        public static int GetBytesPerChannel(this IppFormat format)
        {
            switch (format)
            {
                case IppFormat.IppFormat_Invalid:
                    return 0;
                case IppFormat.ippFormat_8u_C1:
                case IppFormat.ippFormat_8u_C2:
                case IppFormat.ippFormat_8u_C3:
                case IppFormat.ippFormat_8u_C4:
                case IppFormat.ippFormat_8u_AC4:
                    return 1;
                case IppFormat.ippFormat_16u_C1:
                case IppFormat.ippFormat_16s_C1:
                case IppFormat.ippFormat_16u_C2:
                case IppFormat.ippFormat_16s_C2:
                case IppFormat.ippFormat_16u_C3:
                case IppFormat.ippFormat_16s_C3:
                case IppFormat.ippFormat_16u_C4:
                case IppFormat.ippFormat_16s_C4:
                case IppFormat.ippFormat_16u_AC4:
                case IppFormat.ippFormat_16s_AC4:
                    return 2;
                case IppFormat.ippFormat_32s_C1:
                case IppFormat.ippFormat_32f_C1:
                case IppFormat.ippFormat_32s_C2:
                case IppFormat.ippFormat_32f_C2:
                case IppFormat.ippFormat_32s_C3:
                case IppFormat.ippFormat_32f_C3:
                case IppFormat.ippFormat_32sc_C1:
                case IppFormat.ippFormat_32fc_C1:
                case IppFormat.ippFormat_32sc_C2:
                case IppFormat.ippFormat_32fc_C2:
                case IppFormat.ippFormat_32sc_C3:
                case IppFormat.ippFormat_32fc_C3:
                case IppFormat.ippFormat_32s_C4:
                case IppFormat.ippFormat_32f_C4:
                case IppFormat.ippFormat_32sc_C4:
                case IppFormat.ippFormat_32fc_C4:
                case IppFormat.ippFormat_32s_AC4:
                case IppFormat.ippFormat_32f_AC4:
                case IppFormat.ippFormat_32sc_AC4:
                case IppFormat.ippFormat_32fc_AC4:
                    return 4;
            }
            return 4;
        }

        /// <summary>
        /// Only the 8u, 16u, 16s and 32f families map to a data type; 32s and complex formats fall
        /// through to ippUndef.
        /// </summary>
        public static IppDataType GetDataType(this IppFormat format)
        {
            switch (format)
            {
                case IppFormat.ippFormat_32f_C1:
                case IppFormat.ippFormat_32f_C2:
                case IppFormat.ippFormat_32f_C3:
                case IppFormat.ippFormat_32f_C4:
                case IppFormat.ippFormat_32f_AC4:
                    return IppDataType.ipp32f;
                case IppFormat.ippFormat_8u_C1:
                case IppFormat.ippFormat_8u_C2:
                case IppFormat.ippFormat_8u_C3:
                case IppFormat.ippFormat_8u_C4:
                case IppFormat.ippFormat_8u_AC4:
                    return IppDataType.ipp8u;
                case IppFormat.ippFormat_16u_C1:
                case IppFormat.ippFormat_16u_C2:
                case IppFormat.ippFormat_16u_C3:
                case IppFormat.ippFormat_16u_C4:
                case IppFormat.ippFormat_16u_AC4:
                    return IppDataType.ipp16u;
                case IppFormat.ippFormat_16s_C1:
                case IppFormat.ippFormat_16s_C2:
                case IppFormat.ippFormat_16s_C3:
                case IppFormat.ippFormat_16s_C4:
                case IppFormat.ippFormat_16s_AC4:
                    return IppDataType.ipp16s;
            }
            return IppDataType.ippUndef;
        }

        /// <summary>
        /// Covers only the 8u, 16u, 16s and 32f AC4 formats. HasAlpha below also counts the 32s and
        /// complex AC4 formats, so the two can disagree for those three values.
        /// </summary>
        public static bool IsAC4(this IppFormat format)
        {
            if (format == IppFormat.ippFormat_8u_AC4 || format == IppFormat.ippFormat_16u_AC4 || format == IppFormat.ippFormat_16s_AC4 || format == IppFormat.ippFormat_32f_AC4)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the one-channel format with the same element type, for example 16u_AC4 gives
        /// 16u_C1. Complex formats are not listed and return IppFormat_Invalid.
        /// </summary>
        public static IppFormat GetChannelFormat(this IppFormat format)
        {
            switch (format)
            {
                case IppFormat.ippFormat_8u_C1:
                case IppFormat.ippFormat_8u_C2:
                case IppFormat.ippFormat_8u_C3:
                case IppFormat.ippFormat_8u_C4:
                case IppFormat.ippFormat_8u_AC4:
                    return IppFormat.ippFormat_8u_C1;
                case IppFormat.ippFormat_16s_C1:
                case IppFormat.ippFormat_16s_C2:
                case IppFormat.ippFormat_16s_C3:
                case IppFormat.ippFormat_16s_C4:
                case IppFormat.ippFormat_16s_AC4:
                    return IppFormat.ippFormat_16s_C1;
                case IppFormat.ippFormat_16u_C1:
                case IppFormat.ippFormat_16u_C2:
                case IppFormat.ippFormat_16u_C3:
                case IppFormat.ippFormat_16u_C4:
                case IppFormat.ippFormat_16u_AC4:
                    return IppFormat.ippFormat_16u_C1;
                case IppFormat.ippFormat_32f_C1:
                case IppFormat.ippFormat_32f_C2:
                case IppFormat.ippFormat_32f_C3:
                case IppFormat.ippFormat_32f_C4:
                case IppFormat.ippFormat_32f_AC4:
                    return IppFormat.ippFormat_32f_C1;
                case IppFormat.ippFormat_32s_C1:
                case IppFormat.ippFormat_32s_C2:
                case IppFormat.ippFormat_32s_C3:
                case IppFormat.ippFormat_32s_C4:
                case IppFormat.ippFormat_32s_AC4:
                    return IppFormat.ippFormat_32s_C1;
            }
            return IppFormat.IppFormat_Invalid;
        }

        /// <summary>
        /// Invalid gives 0 and the C1, C2 and C3 families give 1, 2 and 3. Everything else falls to
        /// the final return of 4, which covers both the C4 and AC4 formats and any value not
        /// listed.
        /// </summary>
        public static int GetChannelCount(this IppFormat format)
        {
            switch (format)
            {
                case IppFormat.IppFormat_Invalid:
                    return 0;
                case IppFormat.ippFormat_8u_C1:
                case IppFormat.ippFormat_16u_C1:
                case IppFormat.ippFormat_16s_C1:
                case IppFormat.ippFormat_32s_C1:
                case IppFormat.ippFormat_32f_C1:
                case IppFormat.ippFormat_32sc_C1:
                case IppFormat.ippFormat_32fc_C1:
                    return 1;
                case IppFormat.ippFormat_8u_C2:
                case IppFormat.ippFormat_16u_C2:
                case IppFormat.ippFormat_16s_C2:
                case IppFormat.ippFormat_32s_C2:
                case IppFormat.ippFormat_32f_C2:
                case IppFormat.ippFormat_32sc_C2:
                case IppFormat.ippFormat_32fc_C2:
                    return 2;
                case IppFormat.ippFormat_8u_C3:
                case IppFormat.ippFormat_16u_C3:
                case IppFormat.ippFormat_16s_C3:
                case IppFormat.ippFormat_32s_C3:
                case IppFormat.ippFormat_32f_C3:
                case IppFormat.ippFormat_32sc_C3:
                case IppFormat.ippFormat_32fc_C3:
                    return 3;
            }
            return 4;
        }

        /// <summary>
        /// Gives channel count times element size, with the AC4 alpha slot counted, for example
        /// 16u_C3 = 3 × 2 = 6 and 8u_AC4 = 4 × 1 = 4. The complex formats use the same figures as
        /// their 32-bit real counterparts here. Unlisted values give 0, unlike GetBytesPerChannel,
        /// which gives 4 for them.
        /// </summary>
        public static int GetBytesPerPixel(this IppFormat format)
        {
            switch (format)
            {
                case IppFormat.IppFormat_Invalid:
                    return 0;
                case IppFormat.ippFormat_8u_C1:
                    return 1;
                case IppFormat.ippFormat_16u_C1:
                    return 2;
                case IppFormat.ippFormat_16s_C1:
                    return 2;
                case IppFormat.ippFormat_32s_C1:
                    return 4;
                case IppFormat.ippFormat_32f_C1:
                    return 4;
                case IppFormat.ippFormat_32sc_C1:
                    return 4;
                case IppFormat.ippFormat_32fc_C1:
                    return 4;
                case IppFormat.ippFormat_8u_C2:
                    return 2;
                case IppFormat.ippFormat_16u_C2:
                    return 4;
                case IppFormat.ippFormat_16s_C2:
                    return 4;
                case IppFormat.ippFormat_32s_C2:
                    return 8;
                case IppFormat.ippFormat_32f_C2:
                    return 8;
                case IppFormat.ippFormat_32sc_C2:
                    return 8;
                case IppFormat.ippFormat_32fc_C2:
                    return 8;
                case IppFormat.ippFormat_8u_C3:
                    return 3;
                case IppFormat.ippFormat_16u_C3:
                    return 6;
                case IppFormat.ippFormat_16s_C3:
                    return 6;
                case IppFormat.ippFormat_32s_C3:
                    return 12;
                case IppFormat.ippFormat_32f_C3:
                    return 12;
                case IppFormat.ippFormat_32sc_C3:
                    return 12;
                case IppFormat.ippFormat_32fc_C3:
                    return 12;
                case IppFormat.ippFormat_8u_C4:
                    return 4;
                case IppFormat.ippFormat_16u_C4:
                    return 8;
                case IppFormat.ippFormat_16s_C4:
                    return 8;
                case IppFormat.ippFormat_32s_C4:
                    return 16;
                case IppFormat.ippFormat_32f_C4:
                    return 16;
                case IppFormat.ippFormat_32sc_C4:
                    return 16;
                case IppFormat.ippFormat_32fc_C4:
                    return 16;
                case IppFormat.ippFormat_8u_AC4:
                    return 4;
                case IppFormat.ippFormat_16u_AC4:
                    return 8;
                case IppFormat.ippFormat_16s_AC4:
                    return 8;
                case IppFormat.ippFormat_32s_AC4:
                    return 16;
                case IppFormat.ippFormat_32f_AC4:
                    return 16;
                case IppFormat.ippFormat_32sc_AC4:
                    return 16;
                case IppFormat.ippFormat_32fc_AC4:
                    return 16;
            }
            return 0;
        }

        /// <summary>
        /// Treats every AC4 format as carrying alpha, across all element types; plain C4 formats
        /// report false.
        /// </summary>
        public static bool HasAlpha(this IppFormat format)
        {
            if (format == IppFormat.ippFormat_8u_AC4 || format == IppFormat.ippFormat_16u_AC4 || format == IppFormat.ippFormat_16s_AC4 || format == IppFormat.ippFormat_32s_AC4 || format == IppFormat.ippFormat_32f_AC4 || format == IppFormat.ippFormat_32sc_AC4 || format == IppFormat.ippFormat_32fc_AC4)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Strips the prefix for display, for example ippFormat_8u_C3 gives "8u_C3". string.Replace
        /// is case-sensitive, so IppFormat_Invalid, whose prefix starts with a capital I, is
        /// returned unchanged.
        /// </summary>
        public static string GetString(this IppFormat format)
        {
            return format.ToString().Replace("ippFormat_", "");
        }



        /// <summary>
        /// Pins the managed count array so the IPP call can write into it directly, then unpins it
        /// and returns it. The call passes bins + 1 level boundaries from 0 to bins, because n bins
        /// need n + 1 edges. With the default of 256 bins that gives 257 edges 0, 1, …, 256, so
        /// each 8-bit value gets a bin of width one. The status of the call is not returned.
        /// </summary>
        public static int[] Histogram_8u_C1R(IntPtr pSrc, int srcStep, Int32Rect roiRect, int bins = 256)
        {
            int[] histo = new int[bins];
            GCHandle histoHandle = GCHandle.Alloc(histo, GCHandleType.Pinned);
            IPP.Histogram_8u_C1R(pSrc, srcStep, roiRect, histoHandle.AddrOfPinnedObject(), IntPtr.Zero, bins + 1, 0f, bins, true);
            // The handle must be freed after the call, because a pinned array cannot be moved by
            // the garbage collector until then.
            histoHandle.Free();
            return histo;
        }

        /// <summary>
        /// Uses the same binning as Histogram_8u_C1R, but over a region anchored at the image
        /// origin and built from roiSize. The counts are then turned in place into running totals,
        /// so the last entry is the number of pixels that fell into any bin.
        /// </summary>
        public static int[] CumulativeHistogram_8u_C1R(IntPtr pSrc, int srcStep, Int32Size roiSize, int bins)
        {
            int[] histo = new int[bins];
            GCHandle histoHandle = GCHandle.Alloc(histo, GCHandleType.Pinned);
            IPP.Histogram_8u_C1R(pSrc, srcStep, new Int32Rect(0, 0, roiSize.Width, roiSize.Height), histoHandle.AddrOfPinnedObject(), IntPtr.Zero, bins + 1, 0f, bins, true);
            histoHandle.Free();
            // Compute cumulated histogram
            for (int binIndex = 1; binIndex < bins; binIndex++)
            {
                // Each bin adds the already-accumulated total before it. For example, counts [2,
                // 3, 5] become [2, 5, 10]. With bins of 0 or 1 the loop does not run and the array
                // is returned as counted.
                histo[binIndex] += histo[binIndex - 1];
            }
            return histo;
        }
    }
}
