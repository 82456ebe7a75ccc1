/*
 * Produces a distortion-corrected view of a source bitmap using a Poly3, Poly5 or PtLens model.
 * The constructor fixes the image centre in normalized units and precomputes a model-specific
 * scale once. Each pixel request builds coordinate maps for the requested rectangle and copies
 * only the source area they reach, widened by the interpolation margin and clipped to the image.
 * It then resamples that area into the caller's buffer. InterpolationType and SmoothEdge are read
 * per request.
 */
using System.Windows;
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Lensfun;

namespace Telranix.SolneVo.Imaging
{
    public class LensfunDistortionCorrectedBitmap : ChainedBitmap
    {
        /// <summary>
        /// Coefficients and normalized centre, set once in the constructor and passed unchanged to
        /// every map creation.
        /// </summary>
        private float fk1, fk2, fk3, fNormScale, fNormUnScale, fCx, fCy;
        private LfDistortionModel fmodel;
        private float modelData;

        public LensfunDistortionCorrectedBitmap(BitmapSource source, double NormScale, double NormUnScale, double cx, double cy, double k1, double k2 = 0, double k3 = 0, LfDistortionModel model = LfDistortionModel.Poly3)
             : base(source)
        {
            InterpolationType = LensDistortionInterpolationType.Cubic;

            fNormScale = (float)NormScale;
            fNormUnScale = (float)NormUnScale;

            // The centre is half of each side times NormScale: a 6000x4000 image with NormScale
            // 0.0004 gives fCx 1.2 and fCy 0.8.
            fCx = (PixelWidth / 2f) * fNormScale; // Hardcoded center
            fCy = (PixelHeight / 2f) * fNormScale; // Hardcoded center
            fk1 = (float)k1;
            fk2 = (float)k2;
            fk3 = (float)k3;
            fmodel = model;

            // modelData depends only on image size, centre, coefficients and scales, so it is
            // computed once here rather than per request; any other model value leaves it at 0.
            switch (model)
            {
                case LfDistortionModel.Poly3:
                    // Poly3 depends on k1 only.
                    modelData = IPP.GetScaleDistorsionPoly3(PixelWidth, PixelHeight, fCx, fCy, fk1, fNormScale, fNormUnScale);
                    break;
                case LfDistortionModel.Poly5:
                    modelData = IPP.GetScaleDistorsionPoly5(PixelWidth, PixelHeight, fCx, fCy, fk2, fk1, fNormScale, fNormUnScale);
                    break;
                case LfDistortionModel.PtLens:
                    modelData = IPP.GetScaleDistorsionPtLens(PixelWidth, PixelHeight, fCx, fCy, fk1, fk2, fk3, fNormScale, fNormUnScale);
                    break;
            }

        }

        public LensDistortionInterpolationType InterpolationType { get; set; }

        public Boolean SmoothEdge { get; set; }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // Each interpolation kind needs a margin of extra source pixels around every sample: 1
            // for linear, 2 for cubic and Catmull-Rom, 3 for Lanczos, none for the
            // nearest-neighbour default.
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

            // Rounds the map width up to a multiple of four (e.g. 13 becomes 16); the maps hold
            // one float x or y source coordinate per requested pixel.
            var roiWidth = (sourceRect.Width + 3) / 4 * 4;
            using var map_x = new IppImage(roiWidth, sourceRect.Height, IppFormat.ippFormat_32f_C1, isRGB: true);
            using var map_y = new IppImage(roiWidth, sourceRect.Height, IppFormat.ippFormat_32f_C1, isRGB: true);

            var roiOffset = sourceRect.TopLeft();
            var roiSize = sourceRect.Size();
            // The normalizing scales fill the first two parameter slots, with k4 and k5 fixed at 0
            // and the precomputed modelData last; inputRoi comes back as the source area the maps
            // reference.
            var status = IPP.CreateMapPerspectiveUndistort_32f_C1R(
                map_x, map_x.Stride, map_y, map_y.Stride, roiOffset, roiSize,
                fNormScale, fNormUnScale, fCx, fCy, fk1, fk2, fk3, 0, 0, fmodel, modelData, out var inputRoi);

            var channels = Format.ChannelCount();
            var bytes = Format.BytesPerChannel();

            // On any non-success status the method returns without writing the buffer.
            if (status == IppStatus.ippStsNoErr)
            {
                // increase input roi in order to compute valid pixels
                inputRoi = inputRoi.Inflate(thickness);

                // clip roi with source image
                var dstRoi = inputRoi.Intersect(Source.Bounds());

                // The full image size is given as the source size, while dstRoi marks the part
                // actually copied into srcImage.
                var dstSize = new Int32Size(PixelWidth, PixelHeight);

                using var srcImage = IppImage.Create(Source, dstRoi);
                // Shifting the pointer back by the ROI origin lets full-image map coordinates
                // address the cropped copy directly.
                var pSrc = srcImage.FastGetBuffer(-dstRoi.X, -dstRoi.Y);
                // Chooses the remap from channel count and bytes per channel (1 = 8-bit, 2 =
                // 16-bit, 4 = float); unmatched formats leave the buffer unwritten.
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
