/*
 * Produces a lens-distortion-corrected view of a source bitmap. The constructor converts the
 * normalized focal lengths and centre into pixels. Each pixel request builds coordinate maps for
 * the requested rectangle with the ACM model, copies only the source area those maps reach, and
 * resamples it into the caller's buffer. That area is widened by the interpolation margin and
 * clipped to the image. InterpolationType and SmoothEdge are read on every request, so changing
 * them affects later requests.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System;
using Telranix.SolneVo.Imaging.Lensfun;

namespace Telranix.SolneVo.Imaging
{
    public class AdobeLensCorrectedBitmap : ChainedBitmap
    {
        // ReSharper disable once InconsistentNaming
        private float FX, FY, CX, CY, K1, K2, K3, K4, K5;

        public AdobeLensCorrectedBitmap(BitmapSource source, double fx, double fy, double cx, double cy, double k1, double k2 = 0, double k3 = 0, double k4 = 0, double k5 = 0)
            : base(source)
        {
            InterpolationType = LensDistortionInterpolationType.Cubic;
            // Focal lengths scale by the longer side, the centre by each side separately: on a
            // 6000x4000 source, fx 0.8 gives FX 4800 and cx 0.5 gives CX 3000.
            var scale = Math.Max(PixelWidth, PixelHeight);
            FX = (float)fx * scale;
            FY = (float)fy * scale;
            CX = (float)cx * PixelWidth;
            CY = (float)cy * PixelHeight;
            K1 = (float)k1;
            K2 = (float)k2;
            K3 = (float)k3;
            K4 = (float)k4;
            K5 = (float)k5;
        }

        public LensDistortionInterpolationType InterpolationType { get; set; }

        public Boolean SmoothEdge { get; set; }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // Thickness is the extra source margin each kernel reads: 0 for nearest neighbour, 1
            // linear, 2 cubic and Catmull-Rom, 3 Lanczos; an unlisted type keeps nearest neighbour
            // with no margin.
            var thickness = new Int32Thickness(0);

            var interpolation = Inter.IPPI_INTER_NN;
            switch (InterpolationType)
            {
                case LensDistortionInterpolationType.Linear: interpolation = Inter.IPPI_INTER_LINEAR; thickness = new Int32Thickness(1); break;
                case LensDistortionInterpolationType.Cubic: interpolation = Inter.IPPI_INTER_CUBIC; thickness = new Int32Thickness(2); break;
                case LensDistortionInterpolationType.Lanczos: interpolation = Inter.IPPI_INTER_LANCZOS; thickness = new Int32Thickness(3); break;
                case LensDistortionInterpolationType.CatmullRom: interpolation = Inter.IPPI_INTER_CUBIC2P_CATMULLROM; thickness = new Int32Thickness(2); break;
            }

            if (SmoothEdge) interpolation |= Inter.IPPI_SMOOTH_EDGE;

            // Rounds the map width up to a multiple of four, e.g. 10 becomes 12; each map holds
            // one float source coordinate per requested pixel.
            var roiWidth = (sourceRect.Width + 3) / 4 * 4;
            using var map_x = new IppImage(roiWidth, sourceRect.Height, IppFormat.ippFormat_32f_C1, isRGB: true);
            using var map_y = new IppImage(roiWidth, sourceRect.Height, IppFormat.ippFormat_32f_C1, isRGB: true);

            var roiOffset = sourceRect.TopLeft();
            var roiSize = sourceRect.Size();
            var status = IPP.CreateMapPerspectiveUndistort_32f_C1R(
                map_x, map_x.Stride, map_y, map_y.Stride, roiOffset, roiSize,
                FX, FY, CX, CY, K1, K2, K3, K4, K5, LfDistortionModel.ACM, 1f, out var inputRoi);

            var channels = Format.ChannelCount();
            var bytes = Format.BytesPerChannel();

            // If map creation fails, nothing is written and the caller's buffer keeps its previous
            // contents.
            if (status == IppStatus.ippStsNoErr)
            {
                // increase input roi in order to compute valid pixels
                inputRoi = inputRoi.Inflate(thickness);

                // clip roi with source image
                var dstRoi = inputRoi.Intersect(Source.Bounds());

                // The full image size is passed as the source size, with dstRoi marking the part
                // actually copied into srcImage.
                var dstSize = new Int32Size(PixelWidth, PixelHeight);

                using var srcImage = IppImage.Create(Source, dstRoi);
                // The pointer is shifted back by the ROI origin, so full-image coordinates from
                // the maps address the cropped copy.
                var pSrc = srcImage.FastGetBuffer(-dstRoi.X, -dstRoi.Y);
                // Selects the remap by channel count and bytes per channel (1 = 8-bit, 2 = 16-bit,
                // 4 = float); any other combination leaves the buffer unwritten.
                if (channels == 1)
                {
                    if (bytes == 1) IPP.Remap_8u_C1R(pSrc, dstSize, srcImage.Stride, dstRoi, map_x, map_x.Stride, map_y, map_y.Stride, buffer, stride, roiSize, interpolation);
                    else if (bytes == 2) IPP.Remap_16u_C1R(pSrc, dstSize, srcImage.Stride, dstRoi, map_x, map_x.Stride, map_y, map_y.Stride, buffer, stride, roiSize, interpolation);
                    else if (bytes == 4) IPP.Remap_32f_C1R(pSrc, dstSize, srcImage.Stride, dstRoi, map_x, map_x.Stride, map_y, map_y.Stride, buffer, stride, roiSize, interpolation);
                }
                else if (channels == 3)
                {
                    if (bytes == 1) IPP.Remap_8u_C3R(pSrc, dstSize, srcImage.Stride, dstRoi, map_x, map_x.Stride, map_y, map_y.Stride, buffer, stride, roiSize, interpolation);
                    else if (bytes == 2) IPP.Remap_16u_C3R(pSrc, dstSize, srcImage.Stride, dstRoi, map_x, map_x.Stride, map_y, map_y.Stride, buffer, stride, roiSize, interpolation);
                    else if (bytes == 4) IPP.Remap_32f_C3R(pSrc, dstSize, srcImage.Stride, dstRoi, map_x, map_x.Stride, map_y, map_y.Stride, buffer, stride, roiSize, interpolation);
                }
                else if (channels == 4)
                {
                    if (bytes == 1) IPP.Remap_8u_C4R(pSrc, dstSize, srcImage.Stride, dstRoi, map_x, map_x.Stride, map_y, map_y.Stride, buffer, stride, roiSize, interpolation);
                    else if (bytes == 2) IPP.Remap_16u_C4R(pSrc, dstSize, srcImage.Stride, dstRoi, map_x, map_x.Stride, map_y, map_y.Stride, buffer, stride, roiSize, interpolation);
                    else if (bytes == 4) IPP.Remap_32f_C4R(pSrc, dstSize, srcImage.Stride, dstRoi, map_x, map_x.Stride, map_y, map_y.Stride, buffer, stride, roiSize, interpolation);
                }
            }
        }
    }
}
