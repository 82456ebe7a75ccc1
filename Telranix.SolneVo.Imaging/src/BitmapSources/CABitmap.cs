/*
 * Produces a processed copy of a source region on demand. Each pixel request reads the region plus
 * a 20-pixel margin as four-channel float and derives a gray plane from it. Two single-channel
 * masks are built from that gray plane, and the image, masks, hue bounds and settings go to an SSE
 * routine that writes straight into the caller's buffer. The constructor turns its inputs into hue
 * fractions once, and CopyCore carries every setting over to clones. All temporary images are
 * created and disposed within one CopyPixelsCore call, so no pixel state is kept between requests.
 */
using System.Windows.Media;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources {
    public class CABitmap : ChainedBitmap {
        protected CABitmap() {
        }

        public CABitmap(BitmapSource source, double intensity, double purplemin, double purplemax, double greenmin, double greenmax, double nsr, double grad, CAMaskFlag flag) : base(source) {
            m_CAMaskFlag = flag;
            // Maps the inputs to fractions of a full hue turn: purplemin 0 gives 180/360 = 0.5 and
            // 1 gives 1.0, while greenmin 0 gives 60/360 ≈ 0.167 and 1 gives 180/360 = 0.5.
            m_PurpleMinHue = ((180f + (float)purplemin * 180f) / 360f);
            m_PurpleMaxHue = ((180f + (float)purplemax * 180f) / 360f);
            m_GreenMinHue = ((60f + (float)greenmin * 120f) / 360f);
            m_GreenMaxHue = ((60f + (float)greenmax * 120f) / 360f);
            m_Intensity = (float)intensity;
            m_NSR = (float)nsr;
            m_Grad = (float)grad;
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride) {
            int border = 20;	// this is the distance on each side of this layer that the source have to be valid
            Int32Rect destination = sourceRect.OffsetTo(0, 0);

            // Convert image to 32f_AC4C1R and retrieve all borders
            IppImage image = new IppImage(Source, sourceRect, border, IppFormat.ippFormat_32f_C4, Source.Format.IsRGB());
            // Inflating by the border held in memory makes the gray and mask steps cover the
            // margin too, so their 3x3 neighbourhoods at the edge of destination read real source
            // pixels.
            Int32Rect reference = destination.Inflate(image.BorderInMem);
            IppImage gray = new IppImage(image.Width, image.Height, IppFormat.ippFormat_32f_C1, image.BorderInMem, true);
            IPP.RGBToGray_32f_AC4C1R(image, image.Stride, gray, gray.Stride, reference);

            IppImage sigmaMask = new IppImage(gray.Width, gray.Height, IppFormat.ippFormat_32f_C1, image.BorderInMem, true);
            IppImage gradsMask = new IppImage(gray.Width, gray.Height, IppFormat.ippFormat_32f_C1, image.BorderInMem, true);

            // compute Mask
            if (m_NSR <= 0.001f) {
                // An NSR at or below 0.001 counts as off and the mask becomes a constant 1;
                // otherwise MorphNSR gets the value divided by 20, so an NSR of 10 is passed as
                // 0.5.
                IPP.Set_32f_C1R(1.0f, sigmaMask, sigmaMask.Stride, reference);
            }
            else {
                IPP.MorphNSR_32f_C1R(gray, gray.Stride, sigmaMask, sigmaMask.Stride, reference, new Int32Size(3, 3), IppiBorderType.ippBorderRepl, 0, m_Grad, m_NSR / 20.0f);
            }

            if (m_Grad >= 0.999f) {
                // A grad of 0.999 or more gives a constant-1 mask; below that, the value is
                // truncated to an int and passed to MorphGradientIter.
                IPP.Set_32f_C1R(1.0f, gradsMask, gradsMask.Stride, reference);
            }
            else {
                IPP.MorphGradientIter_32f_C1R(gray, gray.Stride, gradsMask, gradsMask.Stride, reference, new Int32Size(3, 3), IppiBorderType.ippBorderRepl, 0, (int)m_Grad);
            }

            // Apply Purple Fringing
            SSE.PurpleFringing_32f_AC4MR_V2(image, image.Stride, buffer, stride, gradsMask, gradsMask.Stride, sigmaMask, sigmaMask.Stride, destination, m_Intensity, m_PurpleMinHue, m_PurpleMaxHue, m_GreenMinHue, m_GreenMaxHue, m_NSR, m_Grad, (int)m_CAMaskFlag);

            // release all images in memory
            gray.Dispose();
            sigmaMask.Dispose();
            gradsMask.Dispose();
            image.Dispose();
        }

        private float m_Intensity;
        private float m_PurpleMinHue;
        private float m_PurpleMaxHue;
        private float m_GreenMinHue;
        private float m_GreenMaxHue;
        private float m_NSR;
        private float m_Grad;
        private CAMaskFlag m_CAMaskFlag;

        public enum CAMaskFlag {
            None,
            ShowIntensity = 1,
            ShowNSR = 2,
            ShowGRAD = 3,
            ShowAll = 4
        }

        public new CABitmap Clone() {
            return (CABitmap)base.Clone();
        }

        public new CABitmap CloneCurrentValue() {
            return (CABitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// Runs the base copy first, then takes every setting from the source; the cast throws
        /// InvalidCastException if sourceBitmap is not a CABitmap.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen) {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            CABitmap caBitmap = (CABitmap)sourceBitmap;
            m_Intensity = caBitmap.m_Intensity;
            m_PurpleMinHue = caBitmap.m_PurpleMinHue;
            m_PurpleMaxHue = caBitmap.m_PurpleMaxHue;
            m_GreenMinHue = caBitmap.m_GreenMinHue;
            m_GreenMaxHue = caBitmap.m_GreenMaxHue;
            m_NSR = caBitmap.m_NSR;
            m_Grad = caBitmap.m_Grad;
            m_CAMaskFlag = caBitmap.m_CAMaskFlag;
        }
    }
}
