/*
 * Produces a Gray8 edge map of a region of the chained source using IPP's Canny detector. On each
 * pixel request it wraps the source region in an IppImage and computes negative-vertical and
 * horizontal 3x3 Sobel derivatives, with replicated borders, into two temporary images. Canny then
 * combines them and writes directly into the caller's buffer. Single-channel 8-bit input takes a
 * 16-bit signed derivative path; any other format takes a 32-bit float path.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.Imaging.Memory;

namespace Telranix.SolneVo.Imaging
{
    public class CannyEdgeDetectorBitmap : ChainedBitmap
    {
        /// <summary>
        /// Canny thresholds. The 8-bit path multiplies them by 255 before passing them on, and the
        /// float path passes them unchanged, so 0.2 becomes 51 on the 8-bit path.
        /// </summary>
        private float _threshold1;
        private float _threshold2;

        public override PixelFormat Format => PixelFormats.Gray8;
        
        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // Gray16 sources are requested as 8u_C1 and so go down the 8-bit path; other formats
            // keep their mapped IPP format.
            IppImage src = IppImage.Create(Source, sourceRect, 1,
                Source.Format == PixelFormats.Gray16 ? IppFormat.ippFormat_8u_C1 : IPP.GetIppFormat(Source.Format));
            
            if (src.Format == IppFormat.ippFormat_8u_C1)
            {
                var tmp1 = new IppImage(src.Width, src.Height, IppFormat.ippFormat_16s_C1, src.BorderInMem, true, "1");
                var tmp2 = new IppImage(src.Width, src.Height, IppFormat.ippFormat_16s_C1, src.BorderInMem, true, "1");
                
                // Sobel runs over BoundsWithBorder so that edge pixels have neighbours, while
                // Canny writes only src.Bounds into the output.
                IPP.FilterSobelNegVertBorder_8u16s_C1R((IntPtr)src, src.Stride, (IntPtr)tmp1, tmp1.Stride, 
                    src.BoundsWithBorder, IppiMaskSize.ippMskSize3x3, IppiBorderType.ippBorderRepl, 0);
                IPP.FilterSobelHorizBorder_8u16s_C1R((IntPtr)src, src.Stride, (IntPtr)tmp2, tmp2.Stride,
                    src.BoundsWithBorder, IppiMaskSize.ippMskSize3x3, IppiBorderType.ippBorderRepl, 0);

                IPP.Canny_16s8u_C1R((IntPtr)tmp1, tmp1.Stride, (IntPtr)tmp2, tmp2.Stride, buffer, stride, src.Bounds, _threshold1 * 255, _threshold2 * 255);

                tmp2.Dispose();
                tmp1.Dispose();
            }
            else
            {
                var tmp1 = new IppImage(src.Width, src.Height, IppFormat.ippFormat_32f_C1, src.BorderInMem, true, "1");
                var tmp2 = new IppImage(src.Width, src.Height, IppFormat.ippFormat_32f_C1, src.BorderInMem, true, "1");
                
                IPP.FilterSobelNegVertBorder_32f_C1R((IntPtr)src, src.Stride, (IntPtr)tmp1, tmp1.Stride, 
                    src.BoundsWithBorder, IppiMaskSize.ippMskSize3x3, IppiBorderType.ippBorderRepl, 0);
                IPP.FilterSobelHorizBorder_32f_C1R((IntPtr)src, src.Stride, (IntPtr)tmp2, tmp2.Stride,
                    src.BoundsWithBorder, IppiMaskSize.ippMskSize3x3, IppiBorderType.ippBorderRepl, 0);

                IPP.Canny_32f8u_C1R((IntPtr)tmp1, tmp1.Stride, (IntPtr)tmp2, tmp2.Stride, buffer, stride, src.Bounds, _threshold1, _threshold2);

                tmp2.Dispose();
                tmp1.Dispose();
            }

            src.Dispose();
        }

        #region Cloning

        public new CannyEdgeDetectorBitmap Clone()
        {
            return (CannyEdgeDetectorBitmap)base.Clone();
        }

        public new CannyEdgeDetectorBitmap CloneCurrentValue()
        {
            return (CannyEdgeDetectorBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// The base state is copied first, then the thresholds, which are held only in this class.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            CannyEdgeDetectorBitmap source = (CannyEdgeDetectorBitmap)sourceBitmap;
            _threshold1 = source._threshold1;
            _threshold2 = source._threshold2;
        }

        #endregion
    }
}
