/*
 * Converts pixel regions between IppFormat layouts, pulls single channels out into other layouts,
 * and resizes regions. The data can be 8-bit, 16-bit or float, with one, three or four channels.
 * Convert is the entry point. Equal formats go to Copy, and differing ones go to ConvertFormat,
 * which maps each source and destination pair to exactly one helper. An optional in-place channel
 * swap then runs on the destination region. ConvertSingle is a managed loop that spreads one
 * source channel over the first destination channels, and Resize picks a resize routine by data
 * type. No shown member holds state between calls; each works on caller-owned memory addressed by
 * pointer and step.
 */
namespace Telranix.SolneVo.Imaging
{
    using System;
    using System.Windows;

    public static partial class IPP
    {
        /// <summary>
        /// Converts a region from one format to another: the same depth is copied, another depth is
        /// scaled, and the channel layout is widened or narrowed as the two formats need. With
        /// swapChannels the first and third channels of the result are exchanged (RGB and BGR).
        /// </summary>
        public static IppStatus Convert(IntPtr pSrc, int srcStep, IppFormat srcFormat, IntPtr pDst, int dstStep, IppFormat dstFormat, Int32Rect roiRect, bool swapChannels = false)
        {
            // Equal formats need no depth or layout change, so they bypass the pair table
            // entirely; this is why ConvertFormat has no entry where source and destination match.
            // Both paths use the same roiRect in source and destination.
            var status = srcFormat == dstFormat ? Copy(pSrc, srcStep, pDst, dstStep, roiRect, srcFormat) : ConvertFormat(pSrc, srcStep, srcFormat, pDst, dstStep, dstFormat, roiRect);
            // A failed conversion returns its own status before any swap, so a destination that
            // failed is never reordered. Without swapChannels the converted result is final as it
            // stands.
            if (status != IppStatus.ippStsNoErr || !swapChannels)
                return status;
            // The swap works in place on the destination, over the same roiRect, after conversion.
            // Its order arrays therefore index channels of the converted result, not of the source
            // format.
            switch (dstFormat)
            {
                // Order {2, 1, 0} is its own inverse: channels 0 and 2 trade places and channel 1
                // stays, so a pixel (10, 20, 30) becomes (30, 20, 10).
                case IppFormat.ippFormat_8u_C3: return SwapChannels_8u_C3IR(pDst, dstStep, roiRect, new[] { 2, 1, 0 });
                case IppFormat.ippFormat_16u_C3: return SwapChannels_16u_C3IR(pDst, dstStep, roiRect, new[] { 2, 1, 0 });
                case IppFormat.ippFormat_32f_C3: return SwapChannels_32f_C3IR(pDst, dstStep, roiRect, new[] { 2, 1, 0 });
                // C4 and AC4 share one call. Order {2, 1, 0, 3} leaves the fourth channel where it
                // is, so (10, 20, 30, 255) becomes (30, 20, 10, 255).
                case IppFormat.ippFormat_8u_C4:
                case IppFormat.ippFormat_8u_AC4: return SwapChannels_8u_C4IR(pDst, dstStep, roiRect, new[] { 2, 1, 0, 3 });
                case IppFormat.ippFormat_16u_C4:
                case IppFormat.ippFormat_16u_AC4: return SwapChannels_16u_C4IR(pDst, dstStep, roiRect, new[] { 2, 1, 0, 3 });
                case IppFormat.ippFormat_32f_C4:
                case IppFormat.ippFormat_32f_AC4: return SwapChannels_32f_C4IR(pDst, dstStep, roiRect, new[] { 2, 1, 0, 3 });
            }
            // One channel has nothing to swap.
            return status;
        }

        /// <summary>
        /// Maps a pair of differing formats to exactly one helper. Depth changes go to Scale
        /// helpers and same-depth layout changes go to Copy helpers. In every listed pair, C4 and
        /// AC4 destinations are served by the same helper, and so are C4 and AC4 sources going to
        /// the same destination.
        /// </summary>
        private static IppStatus ConvertFormat(IntPtr pSrc, int srcStep, IppFormat srcFormat, IntPtr pDst, int dstStep, IppFormat dstFormat, Int32Rect roiRect)
        {
            // The switch keys on the (source, destination) tuple. Three depths times four layouts
            // give twelve formats and 12 × 11 = 132 ordered pairs of differing formats, and each
            // of those pairs has a case below.
            switch ((srcFormat, dstFormat))
            {
                // One-channel sources widen to three or four channels at the same depth. An AC4
                // destination is given the same C1C4 helper as C4.
                case (IppFormat.ippFormat_8u_C1, IppFormat.ippFormat_8u_C3): return Copy_8u_C1C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C1, IppFormat.ippFormat_8u_C4): return Copy_8u_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C1, IppFormat.ippFormat_8u_AC4): return Copy_8u_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                // Going from 8u to 16u changes depth, so these pairs call Scale helpers rather
                // than Copy.
                case (IppFormat.ippFormat_8u_C1, IppFormat.ippFormat_16u_C1): return Scale_8u16u_C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C1, IppFormat.ippFormat_16u_C3): return Scale_8u16u_C1C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C1, IppFormat.ippFormat_16u_C4): return Scale_8u16u_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C1, IppFormat.ippFormat_16u_AC4): return Scale_8u16u_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                // Among the 8u and 32f pairs, only those that keep the channel shape (C1, C3, or
                // four channels) pass the 0f, 1f arguments. The widening and narrowing 8u-to-32f
                // helpers take none.
                case (IppFormat.ippFormat_8u_C1, IppFormat.ippFormat_32f_C1): return Scale_8u32f_C1R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                case (IppFormat.ippFormat_8u_C1, IppFormat.ippFormat_32f_C3): return Scale_8u32f_C1C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C1, IppFormat.ippFormat_32f_C4): return Scale_8u32f_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C1, IppFormat.ippFormat_32f_AC4): return Scale_8u32f_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C3, IppFormat.ippFormat_8u_C1): return Copy_8u_C3C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                // Three-channel sources reach both C4 and AC4 through the same C3AC4 helper.
                case (IppFormat.ippFormat_8u_C3, IppFormat.ippFormat_8u_C4): return Copy_8u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C3, IppFormat.ippFormat_8u_AC4): return Copy_8u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C3, IppFormat.ippFormat_16u_C1): return Scale_8u16u_C3C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C3, IppFormat.ippFormat_16u_C3): return Scale_8u16u_C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C3, IppFormat.ippFormat_16u_C4): return Scale_8u16u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C3, IppFormat.ippFormat_16u_AC4): return Scale_8u16u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C3, IppFormat.ippFormat_32f_C1): return Scale_8u32f_C3C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C3, IppFormat.ippFormat_32f_C3): return Scale_8u32f_C3R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                case (IppFormat.ippFormat_8u_C3, IppFormat.ippFormat_32f_C4): return Scale_8u32f_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C3, IppFormat.ippFormat_32f_AC4): return Scale_8u32f_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                // Four-channel sources narrow to C3 through the AC4C3 helper, whether they are C4
                // or AC4.
                case (IppFormat.ippFormat_8u_C4, IppFormat.ippFormat_8u_C1): return Copy_8u_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C4, IppFormat.ippFormat_8u_C3): return Copy_8u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                // For this pair C4 and AC4 are handled as one layout. The call is the same
                // four-channel helper Copy_8u_C4R that the AC4-to-C4 case uses.
                case (IppFormat.ippFormat_8u_C4, IppFormat.ippFormat_8u_AC4): return Copy_8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C4, IppFormat.ippFormat_16u_C1): return Scale_8u16u_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C4, IppFormat.ippFormat_16u_C3): return Scale_8u16u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C4, IppFormat.ippFormat_16u_C4): return Scale_8u16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C4, IppFormat.ippFormat_16u_AC4): return Scale_8u16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C4, IppFormat.ippFormat_32f_C1): return Scale_8u32f_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C4, IppFormat.ippFormat_32f_C3): return Scale_8u32f_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_C4, IppFormat.ippFormat_32f_C4): return Scale_8u32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                case (IppFormat.ippFormat_8u_C4, IppFormat.ippFormat_32f_AC4): return Scale_8u32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                case (IppFormat.ippFormat_8u_AC4, IppFormat.ippFormat_8u_C1): return Copy_8u_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_AC4, IppFormat.ippFormat_8u_C3): return Copy_8u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_AC4, IppFormat.ippFormat_8u_C4): return Copy_8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_AC4, IppFormat.ippFormat_16u_C1): return Scale_8u16u_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_AC4, IppFormat.ippFormat_16u_C3): return Scale_8u16u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_AC4, IppFormat.ippFormat_16u_C4): return Scale_8u16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_AC4, IppFormat.ippFormat_16u_AC4): return Scale_8u16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_AC4, IppFormat.ippFormat_32f_C1): return Scale_8u32f_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_AC4, IppFormat.ippFormat_32f_C3): return Scale_8u32f_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_8u_AC4, IppFormat.ippFormat_32f_C4): return Scale_8u32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                case (IppFormat.ippFormat_8u_AC4, IppFormat.ippFormat_32f_AC4): return Scale_8u32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                // Going from 16u to 8u narrows depth through Scale helpers. Only the shape-keeping
                // three- and four-channel pairs pass ippAlgHintAccurate; the widening and
                // narrowing ones pass no hint.
                case (IppFormat.ippFormat_16u_C1, IppFormat.ippFormat_8u_C1): return Scale_16u8u_C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C1, IppFormat.ippFormat_8u_C3): return Scale_16u8u_C1C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C1, IppFormat.ippFormat_8u_C4): return Scale_16u8u_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C1, IppFormat.ippFormat_8u_AC4): return Scale_16u8u_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                // At 16u, widening from one channel uses Copy helpers, as at 8u.
                case (IppFormat.ippFormat_16u_C1, IppFormat.ippFormat_16u_C3): return Copy_16u_C1C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C1, IppFormat.ippFormat_16u_C4): return Copy_16u_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C1, IppFormat.ippFormat_16u_AC4): return Copy_16u_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                // The 16u and 32f pairs take no range or hint arguments, in either direction.
                case (IppFormat.ippFormat_16u_C1, IppFormat.ippFormat_32f_C1): return Scale_16u32f_C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C1, IppFormat.ippFormat_32f_C3): return Scale_16u32f_C1C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C1, IppFormat.ippFormat_32f_C4): return Scale_16u32f_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C1, IppFormat.ippFormat_32f_AC4): return Scale_16u32f_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C3, IppFormat.ippFormat_8u_C1): return Scale_16u8u_C3C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C3, IppFormat.ippFormat_8u_C3): return Scale_16u8u_C3R(pSrc, srcStep, pDst, dstStep, roiRect, IppHintAlgorithm.ippAlgHintAccurate);
                case (IppFormat.ippFormat_16u_C3, IppFormat.ippFormat_8u_C4): return Scale_16u8u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C3, IppFormat.ippFormat_8u_AC4): return Scale_16u8u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C3, IppFormat.ippFormat_16u_C1): return Copy_16u_C3C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C3, IppFormat.ippFormat_16u_C4): return Copy_16u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C3, IppFormat.ippFormat_16u_AC4): return Copy_16u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C3, IppFormat.ippFormat_32f_C1): return Scale_16u32f_C3C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C3, IppFormat.ippFormat_32f_C3): return Scale_16u32f_C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C3, IppFormat.ippFormat_32f_C4): return Scale_16u32f_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C3, IppFormat.ippFormat_32f_AC4): return Scale_16u32f_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C4, IppFormat.ippFormat_8u_C1): return Scale_16u8u_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C4, IppFormat.ippFormat_8u_C3): return Scale_16u8u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C4, IppFormat.ippFormat_8u_C4): return Scale_16u8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, IppHintAlgorithm.ippAlgHintAccurate);
                case (IppFormat.ippFormat_16u_C4, IppFormat.ippFormat_8u_AC4): return Scale_16u8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, IppHintAlgorithm.ippAlgHintAccurate);
                case (IppFormat.ippFormat_16u_C4, IppFormat.ippFormat_16u_C1): return Copy_16u_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C4, IppFormat.ippFormat_16u_C3): return Copy_16u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C4, IppFormat.ippFormat_16u_AC4): return Copy_16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C4, IppFormat.ippFormat_32f_C1): return Scale_16u32f_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C4, IppFormat.ippFormat_32f_C3): return Scale_16u32f_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C4, IppFormat.ippFormat_32f_C4): return Scale_16u32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_C4, IppFormat.ippFormat_32f_AC4): return Scale_16u32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_AC4, IppFormat.ippFormat_8u_C1): return Scale_16u8u_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_AC4, IppFormat.ippFormat_8u_C3): return Scale_16u8u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_AC4, IppFormat.ippFormat_8u_C4): return Scale_16u8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, IppHintAlgorithm.ippAlgHintAccurate);
                case (IppFormat.ippFormat_16u_AC4, IppFormat.ippFormat_8u_AC4): return Scale_16u8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, IppHintAlgorithm.ippAlgHintAccurate);
                case (IppFormat.ippFormat_16u_AC4, IppFormat.ippFormat_16u_C1): return Copy_16u_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_AC4, IppFormat.ippFormat_16u_C3): return Copy_16u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_AC4, IppFormat.ippFormat_16u_C4): return Copy_16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_AC4, IppFormat.ippFormat_32f_C1): return Scale_16u32f_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_AC4, IppFormat.ippFormat_32f_C3): return Scale_16u32f_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_AC4, IppFormat.ippFormat_32f_C4): return Scale_16u32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_16u_AC4, IppFormat.ippFormat_32f_AC4): return Scale_16u32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                // Float-to-integer pairs mirror the integer-to-float ones. The same shape-keeping
                // 8u pairs pass 0f, 1f and every 16u pair passes nothing.
                case (IppFormat.ippFormat_32f_C1, IppFormat.ippFormat_8u_C1): return Scale_32f8u_C1R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                case (IppFormat.ippFormat_32f_C1, IppFormat.ippFormat_8u_C3): return Scale_32f8u_C1C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C1, IppFormat.ippFormat_8u_C4): return Scale_32f8u_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C1, IppFormat.ippFormat_8u_AC4): return Scale_32f8u_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C1, IppFormat.ippFormat_16u_C1): return Scale_32f16u_C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C1, IppFormat.ippFormat_16u_C3): return Scale_32f16u_C1C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C1, IppFormat.ippFormat_16u_C4): return Scale_32f16u_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C1, IppFormat.ippFormat_16u_AC4): return Scale_32f16u_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                // Same-depth float widening uses Copy helpers, following the 8u and 16u pattern.
                case (IppFormat.ippFormat_32f_C1, IppFormat.ippFormat_32f_C3): return Copy_32f_C1C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C1, IppFormat.ippFormat_32f_C4): return Copy_32f_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C1, IppFormat.ippFormat_32f_AC4): return Copy_32f_C1C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C3, IppFormat.ippFormat_8u_C1): return Scale_32f8u_C3C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C3, IppFormat.ippFormat_8u_C3): return Scale_32f8u_C3R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                case (IppFormat.ippFormat_32f_C3, IppFormat.ippFormat_8u_C4): return Scale_32f8u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C3, IppFormat.ippFormat_8u_AC4): return Scale_32f8u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C3, IppFormat.ippFormat_16u_C1): return Scale_32f16u_C3C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C3, IppFormat.ippFormat_16u_C3): return Scale_32f16u_C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C3, IppFormat.ippFormat_16u_C4): return Scale_32f16u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C3, IppFormat.ippFormat_16u_AC4): return Scale_32f16u_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C3, IppFormat.ippFormat_32f_C1): return Copy_32f_C3C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C3, IppFormat.ippFormat_32f_C4): return Copy_32f_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C3, IppFormat.ippFormat_32f_AC4): return Copy_32f_C3AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C4, IppFormat.ippFormat_8u_C1): return Scale_32f8u_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C4, IppFormat.ippFormat_8u_C3): return Scale_32f8u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C4, IppFormat.ippFormat_8u_C4): return Scale_32f8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                case (IppFormat.ippFormat_32f_C4, IppFormat.ippFormat_8u_AC4): return Scale_32f8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                case (IppFormat.ippFormat_32f_C4, IppFormat.ippFormat_16u_C1): return Scale_32f16u_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C4, IppFormat.ippFormat_16u_C3): return Scale_32f16u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C4, IppFormat.ippFormat_16u_C4): return Scale_32f16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C4, IppFormat.ippFormat_16u_AC4): return Scale_32f16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                // Float four-channel sources narrow to one channel through C4C1 whether they are
                // C4 or AC4.
                case (IppFormat.ippFormat_32f_C4, IppFormat.ippFormat_32f_C1): return Copy_32f_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C4, IppFormat.ippFormat_32f_C3): return Copy_32f_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_C4, IppFormat.ippFormat_32f_AC4): return Copy_32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_AC4, IppFormat.ippFormat_8u_C1): return Scale_32f8u_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_AC4, IppFormat.ippFormat_8u_C3): return Scale_32f8u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_AC4, IppFormat.ippFormat_8u_C4): return Scale_32f8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                case (IppFormat.ippFormat_32f_AC4, IppFormat.ippFormat_8u_AC4): return Scale_32f8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect, 0f, 1f);
                case (IppFormat.ippFormat_32f_AC4, IppFormat.ippFormat_16u_C1): return Scale_32f16u_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_AC4, IppFormat.ippFormat_16u_C3): return Scale_32f16u_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_AC4, IppFormat.ippFormat_16u_C4): return Scale_32f16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_AC4, IppFormat.ippFormat_16u_AC4): return Scale_32f16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_AC4, IppFormat.ippFormat_32f_C1): return Copy_32f_C4C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_AC4, IppFormat.ippFormat_32f_C3): return Copy_32f_AC4C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case (IppFormat.ippFormat_32f_AC4, IppFormat.ippFormat_32f_C4): return Copy_32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
            }
            // Reached only by a pair outside the table. Convert never sends an equal pair, so this
            // means a format outside the twelve above. The exception type differs from Resize's
            // NotSupportedException, which matters to callers that catch one of them.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Writes channel srcChannel of the source into the first dstChannels channels of the
        /// destination, scaled to the destination depth (8-bit 0..255, 16-bit 0..65535, float
        /// 0..1). The other destination channels keep their values.
        /// </summary>
        public static unsafe IppStatus ConvertSingle(IntPtr pSrc, int srcStep, IppFormat srcFormat, int srcChannel, IntPtr pDst, int dstStep, IppFormat dstFormat, int dstChannels, Int32Rect roiRect)
        {
            // Types and sizes come from the formats alone. Neither srcChannel nor dstChannels is
            // checked against a channel count, so dstChannels must not exceed the destination's
            // channels, or the inner loop writes into the next pixel.
            var srcType = GetDataType(srcFormat);
            var dstType = GetDataType(dstFormat);
            var srcPixel = GetBytesPerPixel(srcFormat);
            var dstPixel = GetBytesPerPixel(dstFormat);
            var srcChannelBytes = GetBytesPerChannel(srcFormat);
            var dstChannelBytes = GetBytesPerChannel(dstFormat);
            // roiRect applies with the same coordinates to both buffers: row y and column x of the
            // region are counted from each base pointer. Both buffers must therefore hold the
            // region at those offsets.
            for (var y = roiRect.Y; y < roiRect.Y + roiRect.Height; y++)
            {
                // Row offsets are computed in long so that y times step cannot overflow int. For
                // example, row 40000 at a step of 60000 bytes is 2.4e9 bytes, past int's limit.
                var srcRow = (byte*)pSrc + (long)y * srcStep;
                var dstRow = (byte*)pDst + (long)y * dstStep;
                for (var x = roiRect.X; x < roiRect.X + roiRect.Width; x++)
                {
                    // The sample lies srcChannel channel widths past the pixel start. For example,
                    // channel 2 of a 16u C3 pixel is 4 bytes in, and the pixel itself starts 6 × x
                    // bytes into the row.
                    var s = srcRow + x * srcPixel + srcChannel * srcChannelBytes;
                    // Each integer depth is brought to 0..1 first: 8-bit 128 gives 128/255 ≈
                    // 0.50196, and 16-bit 65535 gives 1.0. The remaining case reads the stored
                    // float as it is, with no scaling or clamping.
                    float value = srcType == IppDataType.ipp8u ? *s / 255f : srcType == IppDataType.ipp16u ? *(ushort*)s / 65535f : *(float*)s;
                    // Writing starts at the pixel's first channel, and d moves by one channel
                    // width for each of the dstChannels writes. A gray source copied into a C3
                    // destination with dstChannels 3 therefore fills all three channels with the
                    // same value.
                    var d = dstRow + x * dstPixel;
                    for (var c = 0; c < dstChannels; c++, d += dstChannelBytes)
                    {
                        // Integer destinations clamp to 0..1, scale, and round to nearest with
                        // midpoints to even. So 0.50196 becomes 32896 in 16-bit (128 × 257), 0.5
                        // becomes 128 in 8-bit (from 127.5), and a float 1.2 becomes 255. A float
                        // destination takes the value unclamped, so out-of-range float samples
                        // survive only there.
                        if (dstType == IppDataType.ipp8u)
                            *d = (byte)System.Math.Round(System.Math.Clamp(value, 0f, 1f) * 255f);
                        else if (dstType == IppDataType.ipp16u)
                            *(ushort*)d = (ushort)System.Math.Round(System.Math.Clamp(value, 0f, 1f) * 65535f);
                        else
                            *(float*)d = value;
                    }
                }
            }
            // Nothing in the loop produces a status, so success is returned unconditionally.
            // Callers cannot learn about bad channel or region arguments from the result.
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Resizes the region dstRoi of the destination from the whole source, choosing the
        /// native resize for the format's depth and channel count.
        /// </summary>
        public static IppStatus Resize(IntPtr pSrc, Int32Size srcSize, int srcStep, IntPtr pDst, Int32Size dstSize, int dstStep, IppFormat format, Int32Rect dstRoi, IppiInterpolationType interpolation, float valueB = 1f / 3f, float valueC = 1f / 3f, int numLobes = 3, IppiBorderType border = IppiBorderType.ippBorderRepl)
        {
            // Only the format's channel count and data type shape the call. dstRoi, the
            // interpolation, its B and C values, the lobe count and the border pass through
            // unchanged to whichever routine is chosen.
            var channels = GetChannelCount(format);
            // One format describes both buffers, so Resize keeps depth and layout. A depth or
            // layout change has to go through Convert before or after it.
            switch (GetDataType(format))
            {
                case IppDataType.ipp8u: return Resize_8u(pSrc, srcSize, srcStep, pDst, dstSize, dstStep, dstRoi.TopLeft(), dstRoi.Size(), channels, interpolation, valueB, valueC, numLobes, border);
                case IppDataType.ipp16u: return Resize_16u(pSrc, srcSize, srcStep, pDst, dstSize, dstStep, dstRoi.TopLeft(), dstRoi.Size(), channels, interpolation, valueB, valueC, numLobes, border);
                // 16s is accepted here, although the conversion table has no 16s pairs.
                case IppDataType.ipp16s: return Resize_16s(pSrc, srcSize, srcStep, pDst, dstSize, dstStep, dstRoi.TopLeft(), dstRoi.Size(), channels, interpolation, valueB, valueC, numLobes, border);
                case IppDataType.ipp32f: return Resize_32f(pSrc, srcSize, srcStep, pDst, dstSize, dstStep, dstRoi.TopLeft(), dstRoi.Size(), channels, interpolation, valueB, valueC, numLobes, border);
            }
            // Any other data type throws before any pixel is written, so the destination is left
            // untouched.
            throw new NotSupportedException();
        }
    }
}
