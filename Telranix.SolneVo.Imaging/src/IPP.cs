using System.Reflection;
using System.Runtime.InteropServices;
using System;
using System.Windows;
using System.Linq;

namespace Telranix.SolneVo.Imaging {
    /// <summary>
    /// Helper enumarations and static functions for IPP
    /// </summary>
    public static partial class IPP {

        #region Helper

        /// <summary>
        /// Builds a format code as base + 7 * (channels - 1), with base 1 for 8u, 2 for 16u, 3 for
        /// 16s and 5 for 32f. For example, 8u with 3 channels gives 1 + 7 * 2 = 15, and 32f with 4
        /// channels gives 5 + 21 = 26. A channel count of 5 is the AC4 slot, so 8u AC4 gives 1 + 28
        /// = 29.
        /// </summary>
        public static IppFormat MakeFormat(IppDataType dataType, int channels) {
            if (channels < 1 || channels > 5)
                throw new ArgumentOutOfRangeException(paramName: "channels", actualValue: channels, message: "channels must be 1..4 or 5 for AC4.");
            // Channels become zero-based here, so a single channel adds nothing to the base value.
            channels--;
            var n = 7u;
            if (dataType == IppDataType.ipp8u) 
                return (IppFormat)(uint)(1 + n * channels);
            if (dataType == IppDataType.ipp16u) 
                return (IppFormat)(uint)(2 + n * channels);  
            if (dataType == IppDataType.ipp16s) 
                return (IppFormat)(uint)(3 + n * channels);
            if (dataType == IppDataType.ipp32f)
                return (IppFormat)(uint)(5 + n * channels);
            // Any other data type has no code in this scheme and is rejected.
            throw new ArgumentOutOfRangeException(paramName: "dataType");
        }

        /// <summary>
        /// Uses the same base + 7 * (channels - 1) scheme as the data-type overload, but from the
        /// bytes per channel. Two bytes always map to 16u, never 16s. Four bytes always map to 32f.
        /// Other sizes throw.
        /// </summary>
        public static IppFormat MakeFormat(int bytesPerChannels, int channels) {
            if (channels < 1 || channels > 5)
                throw new ArgumentOutOfRangeException(paramName: "channels", actualValue: channels, message: "channels must be 1..4 or 5 for AC4.");
            channels--;
            var k = 7u;
            if (bytesPerChannels == 1)
                return (IppFormat)(uint)(1 + k * channels);
            if (bytesPerChannels == 2)
                return (IppFormat)(uint)(2 + k * channels);
            if (bytesPerChannels == 4)
                return (IppFormat)(uint)(5 + k * channels);
            throw new ArgumentOutOfRangeException(paramName: "bytesPerChannels");
        }
        
        #endregion

        #region ipptable.h

        /// <summary>
        /// Wrapper function to be able to send a Table_32f_C4IR call using a Table_32f_AC4IR signature
        /// </summary>
        /// <param name="pSrcDst">Pointer to the source/destination image data.</param>
        /// <param name="srcDstStep">Offset lenght in bytes in the Pingpong image.</param>
        /// <param name="roiRect">Region of interest in pixels</param>
        /// <param name="pTable">Pointer to the array containing tables with accurate values of the function.</param>
        /// <param name="tableCount">Number of rows in the lookup table.</param>
        /// <returns>IppStatus</returns>
        public static IppStatus Table_32f_AC4IR(IntPtr pSrcDst, int srcDstStep, Int32Rect roiRect, IntPtr[] pTable, int tableCount) {
            // Only the first three tables are used. The fourth channel gets IntPtr.Zero, so pTable
            // needs at least three entries, and any entries beyond the third are ignored.
            var pTableC4 = new IntPtr[] { pTable[0], pTable[1], pTable[2], IntPtr.Zero };
            return Table_32f_C4IR(pSrcDst, srcDstStep, roiRect, pTableC4, tableCount);
        }

        #endregion

        #region ipi

        #region Copy

        /// <summary>
        /// Wrapper function to select the proper copy function
        /// </summary>
        /// <param name="pSrc">Pointer to the source image.</param>
        /// <param name="srcStep">Offset lenght in bytes in the source image.</param>
        /// <param name="pDst">Pointer to the destination image.</param>
        /// <param name="dstStep">Offset lenght in bytes in the destination image.</param>
        /// <param name="roiRect">Region of interest in pixels</param>
        /// <param name="format">The format of the images</param>
        /// <returns>IppStatus</returns>
        public static IppStatus Copy(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IppFormat format) {
            // Unlisted formats, including 16s and 16u formats other than C1, C3, C4 and AC4, fall
            // through to the NotImplementedException below.
            switch (format) {
                case IppFormat.ippFormat_8u_C1: return Copy_8u_C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case IppFormat.ippFormat_16u_C1: return Copy_16u_C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case IppFormat.ippFormat_32f_C1: return Copy_32f_C1R(pSrc, srcStep, pDst, dstStep, roiRect);
                case IppFormat.ippFormat_8u_C3: return Copy_8u_C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case IppFormat.ippFormat_16u_C3: return Copy_16u_C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                case IppFormat.ippFormat_32f_C3: return Copy_32f_C3R(pSrc, srcStep, pDst, dstStep, roiRect);
                // C4
                case IppFormat.ippFormat_8u_AC4: return Copy_8u_AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case IppFormat.ippFormat_8u_C4: return Copy_8u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case IppFormat.ippFormat_16u_AC4: return Copy_16u_AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case IppFormat.ippFormat_16u_C4: return Copy_16u_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case IppFormat.ippFormat_32f_AC4: return Copy_32f_AC4R(pSrc, srcStep, pDst, dstStep, roiRect);
                case IppFormat.ippFormat_32f_C4: return Copy_32f_C4R(pSrc, srcStep, pDst, dstStep, roiRect);
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Wrapper function to select the proper copy function
        /// </summary>
        /// <param name="pSrc">Pointer to the source image.</param>
        /// <param name="srcStep">Offset lenght in bytes in the source image.</param>
        /// <param name="pDst">Pointer to the destination image.</param>
        /// <param name="dstStep">Offset lenght in bytes in the destination image.</param>
        /// <param name="roiRect">Region of interest in pixels</param>
        /// <param name="pMask">Pointer to the 8-bit mask.</param>
        /// <param name="maskStep">Offset lenght in bytes in the mask.</param>
        /// <param name="format">The format of the images</param>
        /// <returns>IppStatus</returns>
        public static IppStatus CopyMask(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IntPtr pMask, int maskStep, IppFormat format) {
            switch (format) {
                case IppFormat.ippFormat_8u_C1: return Copy_8u_C1MR(pSrc, srcStep, pDst, dstStep, roiRect, pMask, maskStep);
                case IppFormat.ippFormat_16u_C1: return Copy_16u_C1MR(pSrc, srcStep, pDst, dstStep, roiRect, pMask, maskStep);
                case IppFormat.ippFormat_32f_C1: return Copy_32f_C1MR(pSrc, srcStep, pDst, dstStep, roiRect, pMask, maskStep);
                case IppFormat.ippFormat_8u_C3: return Copy_8u_C3MR(pSrc, srcStep, pDst, dstStep, roiRect, pMask, maskStep);
                case IppFormat.ippFormat_16u_C3: return Copy_16u_C3MR(pSrc, srcStep, pDst, dstStep, roiRect, pMask, maskStep);
                case IppFormat.ippFormat_32f_C3: return Copy_32f_C3MR(pSrc, srcStep, pDst, dstStep, roiRect, pMask, maskStep);
                // C4
                case IppFormat.ippFormat_8u_AC4: return Copy_8u_AC4MR(pSrc, srcStep, pDst, dstStep, roiRect, pMask, maskStep);
                case IppFormat.ippFormat_8u_C4: return Copy_8u_C4MR(pSrc, srcStep, pDst, dstStep, roiRect, pMask, maskStep);
                case IppFormat.ippFormat_16u_AC4: return Copy_16u_AC4MR(pSrc, srcStep, pDst, dstStep, roiRect, pMask, maskStep);
                case IppFormat.ippFormat_16u_C4: return Copy_16u_C4MR(pSrc, srcStep, pDst, dstStep, roiRect, pMask, maskStep);
                case IppFormat.ippFormat_32f_AC4: return Copy_32f_AC4MR(pSrc, srcStep, pDst, dstStep, roiRect, pMask, maskStep);
                case IppFormat.ippFormat_32f_C4: return Copy_32f_C4MR(pSrc, srcStep, pDst, dstStep, roiRect, pMask, maskStep);
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Wrapper function to select the proper copy border function
        /// </summary>
        /// <param name="pSrc">Pointer to the source image.</param>
        /// <param name="srcStep">Offset lenght in bytes in the source image.</param>
        /// <param name="srcRoiSize">Size of the source image in pixels</param>
        /// <param name="pDst">Pointer to the destination image.</param>
        /// <param name="dstStep">Offset lenght in bytes in the destination image.</param>
        /// <param name="dstRoiSize">Size of the destination image in pixels</param>
        /// <param name="topBorderHeight">top border height in pixels</param>
        /// <param name="leftBorderWidth">left border width in pixels</param>
        /// <param name="format">The format of the images</param>
        /// <param name="borderType">type of border</param>
        /// <param name="borderValue">value to fill the const border with</param>
        /// <returns>IppStatus</returns>
        public static IppStatus CopyBorder(IntPtr pSrc, int srcStep, Int32Size srcRoiSize, IntPtr pDst, int dstStep, Int32Size dstRoiSize, int topBorderHeight, int leftBorderWidth, IppFormat format, IppiBorderType borderType, object borderValue = null) {
            // C4 and AC4 share the C4 routines in all three border modes, so a fourth channel is
            // padded like the others rather than left alone.
            if (borderType == IppiBorderType.ippBorderRepl) {
                switch (format) {
                    case IppFormat.ippFormat_8u_C1: return CopyReplicateBorder_8u_C1R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_16u_C1: return CopyReplicateBorder_16u_C1R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_32f_C1: return CopyReplicateBorder_32f_C1R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_8u_C3: return CopyReplicateBorder_8u_C3R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_16u_C3: return CopyReplicateBorder_16u_C3R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_32f_C3: return CopyReplicateBorder_32f_C3R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
                    // C4
                    case IppFormat.ippFormat_8u_C4: // fall trough
                    case IppFormat.ippFormat_8u_AC4: return CopyReplicateBorder_8u_C4R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_16u_C4: // fall trough
                    case IppFormat.ippFormat_16u_AC4: return CopyReplicateBorder_16u_C4R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_32f_C4: // fall trough
                    case IppFormat.ippFormat_32f_AC4: return CopyReplicateBorder_32f_C4R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
                }
            } else if (borderType == IppiBorderType.ippBorderMirror) {
                switch (format) {
                    case IppFormat.ippFormat_8u_C1: return CopyMirrorBorder_8u_C1R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_16u_C1: return CopyMirrorBorder_16u_C1R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_32f_C1: return CopyMirrorBorder_32f_C1R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_8u_C3: return CopyMirrorBorder_8u_C3R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_16u_C3: return CopyMirrorBorder_16u_C3R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_32f_C3: return CopyMirrorBorder_32f_C3R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
                    // C4
                    case IppFormat.ippFormat_8u_C4: // fall trough
                    case IppFormat.ippFormat_8u_AC4: return CopyMirrorBorder_8u_C4R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_16u_C4: // fall trough
                    case IppFormat.ippFormat_16u_AC4: return CopyMirrorBorder_16u_C4R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_32f_C4: // fall trough
                    case IppFormat.ippFormat_32f_AC4: return CopyMirrorBorder_32f_C4R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth);
                }
            } else if (borderType == IppiBorderType.ippBorderConst) {
                // When no border value is given, the border is filled with zeros of the pixel
                // type, using one element per channel.
                if (borderValue == null) {
                    switch (format) {
                        case IppFormat.ippFormat_8u_C1: borderValue = (byte)0; break;
                        case IppFormat.ippFormat_16u_C1: borderValue = (ushort)0; break;
                        case IppFormat.ippFormat_32f_C1: borderValue = 0.0f; break;
                        case IppFormat.ippFormat_8u_C3: borderValue = new byte[3]; break;
                        case IppFormat.ippFormat_16u_C3: borderValue = new ushort[3]; break;
                        case IppFormat.ippFormat_32f_C3: borderValue = new float[3]; break;
                        // C4
                        case IppFormat.ippFormat_8u_C4: // fall trough
                        case IppFormat.ippFormat_8u_AC4: borderValue = new byte[4]; break;
                        case IppFormat.ippFormat_16u_C4: // fall trough
                        case IppFormat.ippFormat_16u_AC4: borderValue = new ushort[4]; break;
                        case IppFormat.ippFormat_32f_C4: // fall trough
                        case IppFormat.ippFormat_32f_AC4: borderValue = new float[4]; break;
                    }
                }
                // borderValue is unboxed with an exact cast. A caller value of a different type,
                // such as an int for 8u or a double for 32f, raises InvalidCastException. C3
                // formats expect an array of 3 and C4/AC4 formats an array of 4.
                switch (format) {
                    case IppFormat.ippFormat_8u_C1: return CopyConstBorder_8u_C1R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth, (byte)borderValue);
                    case IppFormat.ippFormat_16u_C1: return CopyConstBorder_16u_C1R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth, ((ushort)borderValue));
                    case IppFormat.ippFormat_32f_C1: return CopyConstBorder_32f_C1R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth, (float)borderValue);
                    case IppFormat.ippFormat_8u_C3: return CopyConstBorder_8u_C3R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth, (byte[])borderValue);
                    case IppFormat.ippFormat_16u_C3: return CopyConstBorder_16u_C3R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth, (ushort[])borderValue);
                    case IppFormat.ippFormat_32f_C3: return CopyConstBorder_32f_C3R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth, (float[])borderValue);
                    // C4
                    case IppFormat.ippFormat_8u_C4: // fall trough
                    case IppFormat.ippFormat_8u_AC4: return CopyConstBorder_8u_C4R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth, (byte[])borderValue);
                    case IppFormat.ippFormat_16u_C4: // fall trough
                    case IppFormat.ippFormat_16u_AC4: return CopyConstBorder_16u_C4R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth, (ushort[])borderValue);
                    case IppFormat.ippFormat_32f_C4: // fall trough
                    case IppFormat.ippFormat_32f_AC4: return CopyConstBorder_32f_C4R(pSrc, srcStep, srcRoiSize, pDst, dstStep, dstRoiSize, topBorderHeight, leftBorderWidth, (float[])borderValue);
                }
            }
            // This is reached for border types other than replicate, mirror and const, and for
            // formats no case lists.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Wrapper function to select the proper copy border function
        /// </summary>
        /// <param name="pSrcDst">Pointer to the source/destination image.</param>
        /// <param name="srcDstStep">Offset lenght in bytes in the Pingpong image.</param>
        /// <param name="srcRoiSize">Size of the source image in pixels</param>
        /// <param name="dstRoiSize">Size of the destination image in pixels</param>
        /// <param name="topBorderHeight">top border height in pixels</param>
        /// <param name="leftBorderWidth">left border width in pixels</param>
        /// <param name="format">The format of the images</param>
        /// <param name="borderType">type of border</param>
        /// <param name="borderValue">value to fill the const border with</param>
        /// <returns>IppStatus</returns>
        public static IppStatus CopyBorder(IntPtr pSrcDst, int srcDstStep, Int32Size srcRoiSize, Int32Size dstRoiSize, int topBorderHeight, int leftBorderWidth, IppFormat format, IppiBorderType borderType, object borderValue = null) {
            // This is the in-place variant: the source region sits inside the same buffer, offset
            // by topBorderHeight and leftBorderWidth. It follows the same format and border rules
            // as the two-buffer overload.
            if (borderType == IppiBorderType.ippBorderRepl) {
                switch (format) {
                    case IppFormat.ippFormat_8u_C1: return CopyReplicateBorder_8u_C1IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_16u_C1: return CopyReplicateBorder_16u_C1IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_32f_C1: return CopyReplicateBorder_32f_C1IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_8u_C3: return CopyReplicateBorder_8u_C3IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_16u_C3: return CopyReplicateBorder_16u_C3IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_32f_C3: return CopyReplicateBorder_32f_C3IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth);
                    // C4
                    case IppFormat.ippFormat_8u_C4: // fall trough
                    case IppFormat.ippFormat_8u_AC4: return CopyReplicateBorder_8u_C4IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_16u_C4: // fall trough
                    case IppFormat.ippFormat_16u_AC4: return CopyReplicateBorder_16u_C4IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_32f_C4: // fall trough
                    case IppFormat.ippFormat_32f_AC4: return CopyReplicateBorder_32f_C4IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth);
                }
            } else if (borderType == IppiBorderType.ippBorderMirror) {
                switch (format) {
                    case IppFormat.ippFormat_8u_C1: return CopyMirrorBorder_8u_C1IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_16u_C1: return CopyMirrorBorder_16u_C1IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_32f_C1: return CopyMirrorBorder_32f_C1IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_8u_C3: return CopyMirrorBorder_8u_C3IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_16u_C3: return CopyMirrorBorder_16u_C3IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_32f_C3: return CopyMirrorBorder_32f_C3IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth);
                    // C4
                    case IppFormat.ippFormat_8u_C4: // fall trough
                    case IppFormat.ippFormat_8u_AC4: return CopyMirrorBorder_8u_C4IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_16u_C4: // fall trough
                    case IppFormat.ippFormat_16u_AC4: return CopyMirrorBorder_16u_C4IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth);
                    case IppFormat.ippFormat_32f_C4: // fall trough
                    case IppFormat.ippFormat_32f_AC4: return CopyMirrorBorder_32f_C4IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth);
                }
            } else if (borderType == IppiBorderType.ippBorderConst) {
                // When no border value is given, the border is filled with zeros of the pixel
                // type, using one element per channel.
                if (borderValue == null) {
                    switch (format) {
                        case IppFormat.ippFormat_8u_C1: borderValue = (byte)0; break;
                        case IppFormat.ippFormat_16u_C1: borderValue = (ushort)0; break;
                        case IppFormat.ippFormat_32f_C1: borderValue = 0.0f; break;
                        case IppFormat.ippFormat_8u_C3: borderValue = new byte[3]; break;
                        case IppFormat.ippFormat_16u_C3: borderValue = new ushort[3]; break;
                        case IppFormat.ippFormat_32f_C3: borderValue = new float[3]; break;
                        // C4
                        case IppFormat.ippFormat_8u_C4: // fall trough
                        case IppFormat.ippFormat_8u_AC4: borderValue = new byte[4]; break;
                        case IppFormat.ippFormat_16u_C4: // fall trough
                        case IppFormat.ippFormat_16u_AC4: borderValue = new ushort[4]; break;
                        case IppFormat.ippFormat_32f_C4: // fall trough
                        case IppFormat.ippFormat_32f_AC4: borderValue = new float[4]; break;
                    }
                }
                // borderValue is unboxed with an exact cast. A caller value of a different type
                // raises InvalidCastException. C3 formats expect an array of 3 and C4/AC4 formats
                // an array of 4.
                switch (format) {
                    case IppFormat.ippFormat_8u_C1: return CopyConstBorder_8u_C1IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth, (byte)borderValue);
                    case IppFormat.ippFormat_16u_C1: return CopyConstBorder_16u_C1IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth, (ushort)borderValue);
                    case IppFormat.ippFormat_32f_C1: return CopyConstBorder_32f_C1IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth, (float)borderValue);
                    case IppFormat.ippFormat_8u_C3: return CopyConstBorder_8u_C3IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth, (byte[])borderValue);
                    case IppFormat.ippFormat_16u_C3: return CopyConstBorder_16u_C3IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth, (ushort[])borderValue);
                    case IppFormat.ippFormat_32f_C3: return CopyConstBorder_32f_C3IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth, (float[])borderValue);
                    // C4
                    case IppFormat.ippFormat_8u_C4: // fall trough
                    case IppFormat.ippFormat_8u_AC4: return CopyConstBorder_8u_C4IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth, (byte[])borderValue);
                    case IppFormat.ippFormat_16u_C4: // fall trough
                    case IppFormat.ippFormat_16u_AC4: return CopyConstBorder_16u_C4IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth, (ushort[])borderValue);
                    case IppFormat.ippFormat_32f_C4: // fall trough
                    case IppFormat.ippFormat_32f_AC4: return CopyConstBorder_32f_C4IR(pSrcDst, srcDstStep, srcRoiSize, dstRoiSize, topBorderHeight, leftBorderWidth, (float[])borderValue);
                }
            }
            throw new NotImplementedException();
        }
        #endregion

        #region Resize

        #region Sqrt

        /// <summary>
        /// Wrapper function to be able to send a Sqrt_32f_C1R call using a Sqrt_32f_C4R signature
        /// </summary>
        /// <param name="pSrc">Pointer to source vector.</param>
        /// <param name="srcStep">Stride, in bytes, of the source vector.</param>
        /// <param name="pDst">Pointer to destination vector.</param>
        /// <param name="dstStep">Stride, in bytes, of the destination vector.</param>
        /// <param name="roiRect">Region in pixels of interest in source and destination</param>
        /// <returns>IppStatus</returns>
        public static IppStatus Sqrt_32f_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect) {
            // Each 32f C4 pixel is treated as four single-channel pixels, so only the horizontal
            // extent is scaled. For example, X = 2 and Width = 10 become X = 8 and Width = 40. Y,
            // Height and the byte steps stay as they are. Int32Rect is a struct, so the caller's
            // rectangle is not changed.
            roiRect.X *= 4;
            roiRect.Width *= 4;
            return Sqrt_32f_C1R(pSrc, srcStep, pDst, dstStep, roiRect);
        }

        #endregion

        #region Pow

        /// <summary>
        /// Wrapper function to be able to send a Powx_32f_C1R_A11 call using a Powx_32f_C4R_A11 signature
        /// </summary>
        /// <param name="pA">Pointer to the source image.</param>
        /// <param name="aStep">Offset lenght in bytes in the source image.</param>
        /// <param name="b">Exponent value.</param>
        /// <param name="pDst">Pointer to the destination image.</param>
        /// <param name="dstStep">Offset lenght in bytes in the destination image.</param>
        /// <param name="roiRect">Region of interest in pixels</param>
        /// <returns>IppStatus</returns>
        public static IppStatus Powx_32f_C4R_A11(IntPtr pA, int aStep, float b, IntPtr pDst, int dstStep, Int32Rect roiRect) {
            // Same widening as Sqrt_32f_C4R: X and Width are multiplied by 4 so that every channel
            // of every pixel is raised to b. Y and Height are unchanged.
            return Powx_32f_C1R_A11(pA, aStep, b, pDst, dstStep, new Int32Rect(roiRect.X * 4, roiRect.Y, roiRect.Width * 4, roiRect.Height));
        }
        /// <summary>
        /// Wrapper function to be able to send a Powx_32f_C1R_A21 call using a Powx_32f_C4R_A21 signature
        /// </summary>
        /// <param name="pA">Pointer to the source image.</param>
        /// <param name="aStep">Offset lenght in bytes in the source image.</param>
        /// <param name="b">Exponent value.</param>
        /// <param name="pDst">Pointer to the destination image.</param>
        /// <param name="dstStep">Offset lenght in bytes in the destination image.</param>
        /// <param name="roiRect">Region of interest in pixels</param>
        /// <returns>IppStatus</returns>
        public static IppStatus Powx_32f_C4R_A21(IntPtr pA, int aStep, float b, IntPtr pDst, int dstStep, Int32Rect roiRect) {
            // Same widening as Sqrt_32f_C4R: X and Width are multiplied by 4 so that every channel
            // of every pixel is raised to b. Y and Height are unchanged.
            return Powx_32f_C1R_A21(pA, aStep, b, pDst, dstStep, new Int32Rect(roiRect.X * 4, roiRect.Y, roiRect.Width * 4, roiRect.Height));
        }
        /// <summary>
        /// Wrapper function to be able to send a Powx_32f_C1R_A24 call using a Powx_32f_C4R_A24 signature
        /// </summary>
        /// <param name="pA">Pointer to the source image.</param>
        /// <param name="aStep">Offset lenght in bytes in the source image.</param>
        /// <param name="b">Exponent value.</param>
        /// <param name="pDst">Pointer to the destination image.</param>
        /// <param name="dstStep">Offset lenght in bytes in the destination image.</param>
        /// <param name="roiRect">Region of interest in pixels</param>
        /// <returns>IppStatus</returns>
        public static IppStatus Powx_32f_C4R_A24(IntPtr pA, int aStep, float b, IntPtr pDst, int dstStep, Int32Rect roiRect) {
            // Same widening as Sqrt_32f_C4R: X and Width are multiplied by 4 so that every channel
            // of every pixel is raised to b. Y and Height are unchanged.
            return Powx_32f_C1R_A24(pA, aStep, b, pDst, dstStep, new Int32Rect(roiRect.X * 4, roiRect.Y, roiRect.Width * 4, roiRect.Height));
        }

        #endregion

        #endregion

        #endregion

        #region ipi geo

        /// <summary>
        /// Wrapper function to be able to provide a Rect instead of a double[2,2] to the GetPerspectiveBound function
        /// </summary>
        /// <param name="srcRoi">image region</param>
        /// <param name="bound">Bounding rectangle</param>
        /// <param name="coeffs">Array of coefficients</param>
        /// <returns>IppStatus</returns>
        public static IppStatus GetPerspectiveBound(Int32Rect srcRoi, out Rect bound, double[,] coeffs) {
            var bound2d = new double[2, 2];
            var result = GetPerspectiveBound(srcRoi, bound2d, coeffs);
            // Row 0 holds the minimum corner and row 1 the maximum corner, so the size is their
            // difference. For example, corners (10, 20) and (110, 70) give a Rect at (10, 20) with
            // width 100 and height 50. The Rect is built even when result reports an error.
            bound = new Rect(bound2d[0, 0], bound2d[0, 1], bound2d[1, 0] - bound2d[0, 0], bound2d[1, 1] - bound2d[0, 1]);
            return result;
        }

        /// <summary>
        /// Wrapper function to be able to provide a Rect instead of a double[2,2] to the GetAffineBound function
        /// </summary>
        /// <param name="srcRoi">image region</param>
        /// <param name="bound">Bounding rectangle</param>
        /// <param name="coeffs">Array of coefficients</param>
        /// <returns>IppStatus</returns>
        public static IppStatus GetAffineBound(Int32Rect srcRoi, out Rect bound, double[,] coeffs) {
            var bound2d = new double[2, 2];
            var result = GetAffineBound(srcRoi, bound2d, coeffs);
            // Row 0 holds the minimum corner and row 1 the maximum corner, so the size is their
            // difference. For example, corners (10, 20) and (110, 70) give a Rect at (10, 20) with
            // width 100 and height 50. The Rect is built even when result reports an error.
            bound = new Rect(bound2d[0, 0], bound2d[0, 1], bound2d[1, 0] - bound2d[0, 0], bound2d[1, 1] - bound2d[0, 1]);
            return result;
        }

        /// <summary>
        /// Wrapper function to be able to provide a Int32Rect instead of a int[2] to the GetAffineSrcRoi function
        /// </summary>
        /// <param name="srcSize">The source image size in pixels</param>
        /// <param name="coeffs">Array of coefficients</param>
        /// <param name="direction">Affine transformation flag specifying the direction of transform</param>
        /// <param name="dstRoiOffset">The destination image region offset</param>
        /// <param name="dstRoiSize">The destination image region size in pixels</param>
        /// <param name="srcRoi">The minimal source image region</param>
        /// <returns>IppStatus</returns>
        public static unsafe IppStatus GetAffineSrcRoi(Int32Size srcSize, double[,] coeffs, IppiWarpDirection direction, Int32Point dstRoiOffset, Int32Size dstRoiSize, out Int32Rect srcRoi) {
            // The out parameter must be definitely assigned before its address can be taken. The
            // native call writes the real region through ptr, so these placeholder values matter
            // only if that call leaves the region untouched.
            srcRoi = new Int32Rect(0, 1, 2, 3);
            // Pins srcRoi so the native routine can write the four ints of the rectangle in place.
            fixed (Int32Rect* ptr = &srcRoi) {
                return GetAffineSrcRoi(srcSize, coeffs, direction, dstRoiOffset, dstRoiSize, ptr);
            }
        }
        #endregion

        #region ipi ipps

        /// <summary>
        /// Wrapper function to replace the cache memory locality required on NormalizeFilter_32f_C1IR
        /// </summary>
        /// <param name="pSrcDst">Pointer to the source/destination image.</param>
        /// <param name="srcDstStep">Offset lenght in bytes in the Pingpong image.</param>
        /// <param name="roiSize">Size of the image in pixels</param>
        /// <param name="borderInMem">Thickness of border</param>
        /// <param name="pKerX">Pointer to the one-dimensional horizontal convolution kernel. Values are stored from left to right.</param>
        /// <param name="kernelSizeX">Horizontal kernel size in pixels.</param>
        /// <param name="pKerY">Pointer to the one-dimensional vertical convolution kernel. Values are stored from bottom to top.</param>
        /// <param name="kernelSizeY">Vertical kernel size in pixels.</param>
        /// <returns>IppStatus</returns>
        public static IppStatus NormalizeFilter_32f_C1IR(IntPtr pSrcDst, int srcDstStep, Int32Size roiSize, Int32Thickness borderInMem, IntPtr pKerX, int kernelSizeX, IntPtr pKerY, int kernelSizeY) {
            // The anchor is the kernel centre, rounded down for even sizes. A kernel of 5 gives 2,
            // and a kernel of 4 gives 1. The weight image gets that much border on each side so
            // the filter has room to read around it.
            int anchorX = (kernelSizeX - 1) >> 1;
            int anchorY = (kernelSizeY - 1) >> 1;
            // Normalization works like this: an image of ones is filtered with the same kernels,
            // which gives each pixel the sum of the weights it actually received. pSrcDst is then
            // divided by that sum, so pixels near the edge are not darkened by the constant
            // border.
            using (var img = new IppImage(roiSize.Width, roiSize.Height, IppFormat.ippFormat_32f_C1, new Int32Thickness(anchorX, anchorY, anchorX, anchorY), true)) {
                // Ones are also written into the part of the border that the caller says holds
                // real data, so those neighbours count as weight. The rest of the border remains
                // outside the filled region.
                var r = img.Bounds.Inflate(new Int32Thickness(Math.Min(borderInMem.Left, anchorX), Math.Min(borderInMem.Top, anchorY), Math.Min(borderInMem.Right, anchorX), Math.Min(borderInMem.Bottom, anchorY)));
                var status = Set_32f_C1R(1, img, img.Stride, r);
                if (status != IppStatus.ippStsNoErr) {
                    return status;
                }
                // Both temporary images are released by their using blocks, even on the early
                // error returns.
                using (var dstWork = new IppImage(roiSize.Width, roiSize.Height, IppFormat.ippFormat_32f_C1)) {
                    var borderType = IppiBorderType.ippBorderConst;
                    // A side is marked as in-memory only when its real border is at least as wide
                    // as the anchor. Otherwise the filter uses the constant border on that side,
                    // which matches how the data was presumably filtered.
                    if (borderInMem.Left >= anchorX) borderType |= IppiBorderType.ippBorderInMemLeft;
                    if (borderInMem.Right >= anchorX) borderType |= IppiBorderType.ippBorderInMemRight;
                    if (borderInMem.Top >= anchorY) borderType |= IppiBorderType.ippBorderInMemTop;
                    if (borderInMem.Bottom >= anchorY) borderType |= IppiBorderType.ippBorderInMemBottom;
                    status = FilterSeparable_32f_C1R(img, img.Stride, dstWork, dstWork.Stride, dstWork.Bounds, pKerX, kernelSizeX, pKerY, kernelSizeY, borderType);
                    if (status != IppStatus.ippStsNoErr) {
                        return status;
                    }
                    // The filtered weights act as the divisor, and pSrcDst is overwritten in place
                    // with the normalized result. dstWork.Bounds is used as the region, so pSrcDst
                    // must cover roiSize.
                    status = Div_32f_C1IR(dstWork, dstWork.Stride, pSrcDst, srcDstStep, dstWork.Bounds);
                    return status;
                }
            }
        }

        #region Conversions

        /// <summary>
        /// Wrapper function to be able to use Scale_8u16u_C4R with a Scale_8u16u_C3AC4R signature
        /// </summary>
        /// <param name="pSrc">Pointer to the source image.</param>
        /// <param name="srcStep">Offset lenght in bytes in the source image.</param>
        /// <param name="pDst">Pointer to the destination image.</param>
        /// <param name="dstStep">Offset lenght in bytes in the destination image.</param>
        /// <param name="roiRect">Region of interest in pixels</param>
        /// <returns>IppStatus</returns>
        public static IppStatus Scale_8u16u_C3AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect) {
            // The conversion goes through an 8u C4 buffer the size of the region, so the scale
            // runs on full four-channel pixels. Offsetting tmp by -X and -Y lets the same roiRect
            // address tmp starting at its first pixel.
            using (var tmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C4)) {
                // Copy the 8u_C3AC4 to 8u_C4
                var s = Copy_8u_C3AC4R(pSrc, srcStep, tmp[-roiRect.X, -roiRect.Y], tmp.Stride, roiRect);
                // The scale runs only after the copy succeeds. Either way, the first failing
                // status is the one returned.
                if (s == IppStatus.ippStsNoErr) {
                    s = Scale_8u16u_C4R(tmp[-roiRect.X, -roiRect.Y], tmp.Stride, pDst, dstStep, roiRect);
                }
                return s;
            }
        }

        /// <summary>
        /// Wrapper function to be able to use Scale_16u8u_C3R with a Scale_16u8u_C3AC4R signature
        /// </summary>
        /// <param name="pSrc">Pointer to the source image.</param>
        /// <param name="srcStep">Offset lenght in bytes in the source image.</param>
        /// <param name="pDst">Pointer to the destination image.</param>
        /// <param name="dstStep">Offset lenght in bytes in the destination image.</param>
        /// <param name="roiRect">Region of interest in pixels</param>
        /// <param name="hint">IP hint flag. Optional. Use ippAlgHintFast for fast result when precise result is not required or ippAlgHintAccurate for precise calculations with maximum accuracy. Default value is ippAlgHintAccurate </param>
        /// <returns>IppStatus</returns>
        public static IppStatus Scale_16u8u_C3AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, IppHintAlgorithm hint = IppHintAlgorithm.ippAlgHintAccurate) {
            // The 16u data is first scaled to a C3 buffer the size of the region, and then copied
            // into the AC4 destination. The negative offset lets the same roiRect address tmp
            // starting at its first pixel.
            using (var tmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C3)) {
                IppStatus s = Scale_16u8u_C3R(pSrc, srcStep, tmp[-roiRect.X, -roiRect.Y], tmp.Stride, roiRect, hint);
                if (s == IppStatus.ippStsNoErr) {
                    s = Copy_8u_C3AC4R(tmp[-roiRect.X, -roiRect.Y], tmp.Stride, pDst, dstStep, roiRect);
                }
                return s;
            }
        }

        /// <summary>
        /// Wrapper function to be able to use Scale_8u32f_C4R with a Scale_8u32f_C3AC4R signature
        /// </summary>
        /// <param name="pSrc">Pointer to the source image.</param>
        /// <param name="srcStep">Offset lenght in bytes in the source image.</param>
        /// <param name="pDst">Pointer to the destination image.</param>
        /// <param name="dstStep">Offset lenght in bytes in the destination image.</param>
        /// <param name="roiRect">Region of interest in pixels</param>
        /// <param name="vmin">The lower limit of the dynamic range of the floating-point values.</param>
        /// <param name="vmax">The upper limit of the dynamic range of the floating-point values.</param>
        /// <returns></returns>
        public static IppStatus Scale_8u32f_C3AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float vmin = 0, float vmax = 1) {
            // The source is copied into an 8u C4 buffer the size of the region, and the
            // four-channel scale then maps the 0..255 range onto vmin..vmax. The negative offset
            // lets roiRect address tmp starting at its first pixel.
            using (var tmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C4)) {
                var s = Copy_8u_C3AC4R(pSrc, srcStep, tmp[-roiRect.X, -roiRect.Y], tmp.Stride, roiRect);
                if (s == IppStatus.ippStsNoErr) {
                    s = Scale_8u32f_C4R(tmp[-roiRect.X, -roiRect.Y], tmp.Stride, pDst, dstStep, roiRect, vmin, vmax);
                }
                return s;
            }
        }


        /// <summary>
        /// Wrapper function to be able to use Scale_32f8u_C3R with a Scale_32f8u_C3AC4R signature
        /// </summary>
        /// <param name="pSrc">Pointer to the source image.</param>
        /// <param name="srcStep">Offset lenght in bytes in the source image.</param>
        /// <param name="pDst">Pointer to the destination image.</param>
        /// <param name="dstStep">Offset lenght in bytes in the destination image.</param>
        /// <param name="roiRect">Region of interest in pixels</param>
        /// <param name="vmin">The lower limit of the dynamic range of the floating-point values.</param>
        /// <param name="vmax">The upper limit of the dynamic range of the floating-point values.</param>
        /// <returns></returns>
        public static IppStatus Scale_32f8u_C3AC4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, Int32Rect roiRect, float vmin = 0, float vmax = 1) {
            // The data is first scaled from vmin..vmax to 8u in a C3 buffer the size of the
            // region, and then copied into the AC4 destination. The copy runs only if the scale
            // succeeded.
            using (var tmp = new IppImage(roiRect.Width, roiRect.Height, IppFormat.ippFormat_8u_C3)) {
                var s = Scale_32f8u_C3R(pSrc, srcStep, tmp[-roiRect.X, -roiRect.Y], tmp.Stride, roiRect, vmin, vmax);
                if (s == IppStatus.ippStsNoErr) {
                    s = Copy_8u_C3AC4R(tmp[-roiRect.X, -roiRect.Y], tmp.Stride, pDst, dstStep, roiRect);
                }
                return s;
            }
        }


        #endregion

        #endregion
    }
}
