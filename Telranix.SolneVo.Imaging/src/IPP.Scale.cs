/*
 * Converts ROI pixel data between 8u, 16u and 32f sample depths while also changing the channel
 * layout among C1, C3, C4 and AC4, by chaining two calls of this class. Each method allocates a
 * temporary IppImage exactly the ROI's size, then runs a Copy (the layout change) and a Scale (the
 * depth change), in an order set per method, through that temporary. The second call runs only
 * when the first returns ippStsNoErr, so the status returned is the first failure or the final
 * call's result. The using block releases the temporary on every path. The C3CR and C4CR methods
 * call the C3C1R and C4C1R methods of this file, so they hold two temporaries at once.
 */
using System;
using System.Windows;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Layer for Intel IPP wrapper
    /// </summary>
    public static partial class IPP
    {
        /// <summary>
        /// Turns a 16u three-channel ROI into a 32f four-channel one by first copying C3 into AC4
        /// layout at 16u and then scaling all four channels of that temporary to 32f. The channel
        /// change is done at the 16u side, the narrower depth, and the scale then handles four
        /// channels per pixel.
        /// </summary>
        public static IppStatus Scale_16u32f_C3AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            // The temporary's format has to match both the first call's output and the second
            // call's input; here both are 16u with four channels.
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_16u_C4))
            {
                // The temporary holds only Width by Height pixels, so its pointer is taken at (-X,
                // -Y). Offsetting it by the ROI origin then lands on the buffer's first pixel. For
                // example, with a ROI at X=10, Y=5 and size 100x50, the temporary is 100x50, and
                // pixel (10, 5) of the ROI falls on the temporary's (0, 0). imgTmp.Stride is
                // passed as the step to both calls, so writer and reader agree on the row pitch.
                IppStatus status = Copy_16u_C3AC4R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                // If the copy fails, the scale is skipped and pDst is not written by this method;
                // the copy's status is returned as is.
                if (status == IppStatus.ippStsNoErr)
                    status = Scale_16u32f_C4R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                // Returned inside the using block; the temporary is disposed after the status is
                // read, whether or not either step failed.
                return status;
            }
        }

        /// <summary>
        /// The reverse of the method above: scales the three 32f channels down to a 16u C3
        /// temporary first, then copies C3 into AC4 layout. So the layout change again happens at
        /// 16u, and only three channels are scaled.
        /// </summary>
        public static IppStatus Scale_32f16u_C3AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            // Three channels are enough here because the layout change to four channels comes
            // after the scale.
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_16u_C3))
            {
                IppStatus status = Scale_32f16u_C3R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                // This runs only after a successful scale. The copy reads the temporary through
                // the same (-X, -Y) offset it was written with.
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_16u_C3AC4R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Drops the fourth channel of an 8u AC4 source while still at 8u, then scales only three
        /// channels to 16u, so the scale never touches the alpha samples.
        /// </summary>
        public static IppStatus Scale_8u16u_AC4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C3))
            {
                // The copy writes the 8u C3 temporary. For a 100x50 ROI that is at least 15000
                // bytes, before any row padding the stride adds.
                IppStatus status = Copy_8u_AC4C3R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Scale_8u16u_C3R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Scales all four 16u channels to 8u into a C4 temporary, then copies AC4 to C3, dropping
        /// the fourth channel at 8u. hint is the only algorithm hint accepted in this file. It
        /// defaults to ippAlgHintAccurate and reaches only the scale step.
        /// </summary>
        public static IppStatus Scale_16u8u_AC4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IppHintAlgorithm hint = IppHintAlgorithm.ippAlgHintAccurate)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C4))
            {
                // The fourth channel is scaled along with the others here; it is discarded only by
                // the copy that follows.
                IppStatus status = Scale_16u8u_C4R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect, hint);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_8u_AC4C3R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Copies AC4 to C3 at 8u, then scales three channels to 32f. vmin and vmax, defaulting to
        /// 0 and 1, are passed only to the scale step. They and the matching pair in the next
        /// method are the only range arguments in this file; no other method that produces or reads
        /// 32f passes a range.
        /// </summary>
        public static IppStatus Scale_8u32f_AC4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float vmin = 0.0f, float vmax = 1.0f)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C3))
            {
                // The layout change comes before the scale, so the 32f conversion works on three
                // channels, not four.
                IppStatus status = Copy_8u_AC4C3R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Scale_8u32f_C3R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect, vmin, vmax);
                return status;
            }
        }

        /// <summary>
        /// Scales four 32f channels to 8u using vmin and vmax, then copies AC4 to C3 at 8u. The 8u
        /// C4 temporary is four times smaller than a 32f one of the same ROI.
        /// </summary>
        public static IppStatus Scale_32f8u_AC4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float vmin = 0.0f, float vmax = 1.0f)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C4))
            {
                // The range values reach only this scale; the following copy only moves bytes
                // between layouts.
                IppStatus status = Scale_32f8u_C4R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect, vmin, vmax);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_8u_AC4C3R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Same order as the 8u AC4-to-C3 case: the alpha channel is dropped at 16u, and then three
        /// channels are scaled to 32f.
        /// </summary>
        public static IppStatus Scale_16u32f_AC4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_16u_C3))
            {
                // A failure here returns before any 32f data is written to pDst.
                IppStatus status = Copy_16u_AC4C3R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Scale_16u32f_C3R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Scales four 32f channels into a 16u C4 temporary, then drops the fourth channel with an
        /// AC4-to-C3 copy at 16u.
        /// </summary>
        public static IppStatus Scale_32f16u_AC4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_16u_C4))
            {
                IppStatus status = Scale_32f16u_C4R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_16u_AC4C3R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Pulls one channel out of a three-channel 8u source first and only then scales, so the
        /// scale handles one sample per pixel. For a 100x50 ROI that is 5000 samples instead of
        /// 15000. Every C3C1R and C4C1R method in this file uses this copy-then-scale order.
        /// </summary>
        public static IppStatus Scale_8u16u_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C1))
            {
                // The copy writes into an 8u single-channel temporary at the source depth, so the
                // temporary needs one byte per pixel.
                IppStatus status = Copy_8u_C3C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Scale_8u16u_C1R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// The four-channel counterpart of the method above. Reducing to one channel first cuts a
        /// 100x50 ROI from 20000 scaled samples to 5000.
        /// </summary>
        public static IppStatus Scale_8u16u_C4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C1))
            {
                IppStatus status = Copy_8u_C4C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Scale_8u16u_C1R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Extracts one 8u channel, then scales that single channel to 32f without passing any
        /// range arguments.
        /// </summary>
        public static IppStatus Scale_8u32f_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C1))
            {
                IppStatus status = Copy_8u_C3C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Scale_8u32f_C1R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// The four-channel-source version of the previous method: the same 8u C1 temporary, then
        /// one 32f scale.
        /// </summary>
        public static IppStatus Scale_8u32f_C4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C1))
            {
                IppStatus status = Copy_8u_C4C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Scale_8u32f_C1R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Extracts one channel at 16u, then scales it to 32f; the temporary costs two bytes per
        /// pixel.
        /// </summary>
        public static IppStatus Scale_16u32f_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_16u_C1))
            {
                IppStatus status = Copy_16u_C3C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Scale_16u32f_C1R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// The same as the C3 variant, except that the copy starts from a four-channel 16u source.
        /// </summary>
        public static IppStatus Scale_16u32f_C4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_16u_C1))
            {
                IppStatus status = Copy_16u_C4C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Scale_16u32f_C1R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Extracts one 16u channel, then narrows it to 8u with the single-channel scale; no hint
        /// is passed here.
        /// </summary>
        public static IppStatus Scale_16u8u_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_16u_C1))
            {
                IppStatus status = Copy_16u_C3C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Scale_16u8u_C1R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// The four-channel-source version of the previous method; the same 16u C1 temporary.
        /// </summary>
        public static IppStatus Scale_16u8u_C4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_16u_C1))
            {
                IppStatus status = Copy_16u_C4C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Scale_16u8u_C1R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// The channel extraction happens at 32f, the source depth, before narrowing to 8u. This is
        /// unlike the AC4 methods above, which change layout on the integer side. A 100x50 ROI
        /// needs a temporary of at least 20000 bytes.
        /// </summary>
        public static IppStatus Scale_32f8u_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_32f_C1))
            {
                // The copy fills a 32f single-channel temporary, so the scale that follows reads
                // floats, one per pixel.
                IppStatus status = Copy_32f_C3C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Scale_32f8u_C1R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// As above, but the channel is taken from a four-channel 32f source.
        /// </summary>
        public static IppStatus Scale_32f8u_C4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_32f_C1))
            {
                IppStatus status = Copy_32f_C4C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Scale_32f8u_C1R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Extracts one 32f channel, then scales it to 16u into the destination.
        /// </summary>
        public static IppStatus Scale_32f16u_C3C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_32f_C1))
            {
                IppStatus status = Copy_32f_C3C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Scale_32f16u_C1R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// The four-channel-source version of the previous method; the temporary stays 32f C1.
        /// </summary>
        public static IppStatus Scale_32f16u_C4C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_32f_C1))
            {
                IppStatus status = Copy_32f_C4C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Scale_32f16u_C1R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Scales the single 8u channel to 16u first, then copies it into the three-channel
        /// destination. The expansion to more channels comes last, so the scale touches one sample
        /// per pixel. Every C1C3R and C1C4R method here uses this scale-then-copy order.
        /// </summary>
        public static IppStatus Scale_8u16u_C1C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_16u_C1))
            {
                // The temporary is at the destination depth, 16u C1, because the scale writes into
                // it before the layout copy.
                IppStatus status = Scale_8u16u_C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_16u_C1C3R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// The same as above, except that the final copy targets a four-channel 16u destination.
        /// </summary>
        public static IppStatus Scale_8u16u_C1C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_16u_C1))
            {
                IppStatus status = Scale_8u16u_C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_16u_C1C4R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Scales 8u to 32f into a float single-channel temporary, then copies it into a
        /// three-channel 32f destination.
        /// </summary>
        public static IppStatus Scale_8u32f_C1C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_32f_C1))
            {
                IppStatus status = Scale_8u32f_C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_32f_C1C3R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// The four-channel-destination version of the previous method.
        /// </summary>
        public static IppStatus Scale_8u32f_C1C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_32f_C1))
            {
                IppStatus status = Scale_8u32f_C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_32f_C1C4R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Scales one 16u channel to 32f, then copies the result into three-channel 32f layout.
        /// </summary>
        public static IppStatus Scale_16u32f_C1C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_32f_C1))
            {
                IppStatus status = Scale_16u32f_C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_32f_C1C3R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// The same, with a four-channel 32f destination.
        /// </summary>
        public static IppStatus Scale_16u32f_C1C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_32f_C1))
            {
                IppStatus status = Scale_16u32f_C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_32f_C1C4R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Narrows 16u to 8u at one channel, then copies the 8u samples into a three-channel
        /// destination.
        /// </summary>
        public static IppStatus Scale_16u8u_C1C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C1))
            {
                IppStatus status = Scale_16u8u_C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_8u_C1C3R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// The four-channel-destination version of the previous method.
        /// </summary>
        public static IppStatus Scale_16u8u_C1C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C1))
            {
                IppStatus status = Scale_16u8u_C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_8u_C1C4R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Scales 32f to 8u first, so the copy into three-channel layout moves single bytes.
        /// </summary>
        public static IppStatus Scale_32f8u_C1C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C1))
            {
                IppStatus status = Scale_32f8u_C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_8u_C1C3R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// The same, with the copy targeting a four-channel 8u destination.
        /// </summary>
        public static IppStatus Scale_32f8u_C1C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C1))
            {
                IppStatus status = Scale_32f8u_C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_8u_C1C4R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Scales 32f to 16u into a 16u C1 temporary, then copies into three-channel 16u layout.
        /// </summary>
        public static IppStatus Scale_32f16u_C1C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_16u_C1))
            {
                IppStatus status = Scale_32f16u_C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_16u_C1C3R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// The four-channel-destination version of the previous method.
        /// </summary>
        public static IppStatus Scale_32f16u_C1C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_16u_C1))
            {
                IppStatus status = Scale_32f16u_C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_16u_C1C4R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Goes from a three-channel 8u source to a three-channel 16u destination through one 16u
        /// channel. It calls Scale_8u16u_C3C1R, which itself allocates an 8u C1 temporary, and then
        /// copies C1 into C3. Two temporaries are alive during the nested call: for a 100x50 ROI,
        /// at least 5000 bytes inside and 10000 bytes here.
        /// </summary>
        public static IppStatus Scale_8u16u_C3CR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_16u_C1))
            {
                // The nested method already stops at its own first failure, so a status other than
                // ippStsNoErr here may come from either its copy or its scale.
                IppStatus status = Scale_8u16u_C3C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                // Only this copy writes pDst; if the nested call fails, the destination is left
                // untouched by this method.
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_16u_C1C3R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Reduces a three-channel 8u source to one channel through Scale_8u32f_C3C1R, then copies
        /// the 32f result into three-channel layout.
        /// </summary>
        public static IppStatus Scale_8u32f_C3CR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_32f_C1))
            {
                IppStatus status = Scale_8u32f_C3C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_32f_C1C3R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// The 16u-to-32f version of the same chain: the nested copy and scale, then a 32f C1-to-C3
        /// copy.
        /// </summary>
        public static IppStatus Scale_16u32f_C3CR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_32f_C1))
            {
                IppStatus status = Scale_16u32f_C3C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_32f_C1C3R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }
        /// <summary>
        /// Narrows through Scale_16u8u_C3C1R into an 8u C1 temporary, then copies into the
        /// three-channel 8u destination.
        /// </summary>
        public static IppStatus Scale_16u8u_C3CR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C1))
            {
                IppStatus status = Scale_16u8u_C3C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_8u_C1C3R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Chains Scale_32f8u_C3C1R, which extracts at 32f and then narrows, with an 8u C1-to-C3
        /// copy. The nested 32f temporary is the larger of the two buffers.
        /// </summary>
        public static IppStatus Scale_32f8u_C3CR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C1))
            {
                IppStatus status = Scale_32f8u_C3C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_8u_C1C3R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Chains Scale_32f16u_C3C1R with a 16u C1-to-C3 copy, so a 32f C1 and a 16u C1 temporary
        /// exist during the nested call.
        /// </summary>
        public static IppStatus Scale_32f16u_C3CR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_16u_C1))
            {
                IppStatus status = Scale_32f16u_C3C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_16u_C1C3R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// The four-channel counterpart of Scale_8u16u_C3CR: it extracts through Scale_8u16u_C4C1R,
        /// then copies the 16u channel into four-channel layout.
        /// </summary>
        public static IppStatus Scale_8u16u_C4CR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_16u_C1))
            {
                IppStatus status = Scale_8u16u_C4C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_16u_C1C4R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }

        /// <summary>
        /// Extracts and scales through Scale_8u32f_C4C1R into a 32f C1 temporary, then copies it
        /// into the four-channel 32f destination. As with every method here, the copy runs only
        /// after success.
        /// </summary>
        public static IppStatus Scale_8u32f_C4CR(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect)
        {
            using (IppImage imgTmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_32f_C1))
            {
                IppStatus status = Scale_8u32f_C4C1R(pSrc, srcStep, imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, roiRect);
                if (status == IppStatus.ippStsNoErr)
                    status = Copy_32f_C1C4R(imgTmp[-roiRect.X, -roiRect.Y], imgTmp.Stride, pDst, dstStep, roiRect);
                return status;
            }
        }
    }
}
