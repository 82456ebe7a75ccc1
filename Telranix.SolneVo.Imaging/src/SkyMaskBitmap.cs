/*
 * Supplies a sky mask as an 8-bit bitmap: GetEstimatedSkyMask runs the SkyReplacement segmentation
 * on a 480×480 RGB copy of an image and returns a frozen Gray8 mask. SkyMaskBitmap holds that mask
 * lazily, given by the caller or estimated on first use from the last bitmap in its hierarchy, and
 * resizes it to its own size on every copy. Contains resizes it to the base size instead and
 * classifies a region by histogram.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Imaging.AI;
using Telranix.SolneVo.Imaging.BitmapSources;
using SolneVo.Mathematics.Collision;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public class SkyMaskBitmap : ChainedBitmap
    {
        private int pixelWidth;
        private int pixelHeight;
        private PixelFormat format;
        IppiInterpolationType interpolationType;
        private System.Lazy<IppMemoryBitmap> lazy;

        /// <summary>
        /// The model reads a fixed 480×480 input, so other sizes are cubic-resized and the mask
        /// comes back at 480×480 whatever the source size.
        /// </summary>
        public static IppMemoryBitmap GetEstimatedSkyMask(BitmapSource source)
        {
            // logging
            var stopwatch = Stopwatch.StartNew();

            // first compute the mask

            var mask = new IppMemoryBitmap(480, 480, PixelFormats.Gray8);

            // the model takes a specific input size
            if (source.PixelWidth != 480 || source.PixelHeight != 480)
            {
                source = new ResizedBitmap(source, 480, 480, IppiInterpolationType.ippCubic);
            }

            using (var srcImage = IppImage.Create(source, default(Int32Rect), default(Int32Thickness), IppFormat.ippFormat_8u_C3, IppChannelOrder.RGB))
            {
                // getting the bitmap
                new SkyReplacement(Path.Combine(DirectoryHelper.AppDirectory, "Assets", "Models")).Segment(srcImage.Buffer, srcImage.Stride, srcImage.Width, srcImage.Height, mask.Buffer, mask.Stride, SkyReplacement.PostProcessing.Refine);
            }

            mask.Freeze();

            stopwatch.Stop();

            return mask;
        }

        public SkyMaskBitmap(BitmapSource source, Lazy<IppMemoryBitmap> mask, int pixelWidth, int pixelHeight, PixelFormat format, IppiInterpolationType interpolationType = IppiInterpolationType.ippCubic) : base(source)
        {
            this.pixelWidth = pixelWidth;
            this.pixelHeight = pixelHeight;
            this.format = format;
            this.interpolationType = interpolationType;

            this.lazy = mask;

            // With no mask given, estimation waits until the first copy or Contains call and runs
            // on the last entry of GetHierarchy(false).
            if (this.lazy == null)
            {
                var hierarchy = this.GetHierarchy(false);
                this.lazy = new Lazy<IppMemoryBitmap>(() => GetEstimatedSkyMask(hierarchy[hierarchy.Count-1]));
            }
        }
        public override int PixelWidth => pixelWidth;
        public override int PixelHeight => pixelHeight;
        public override PixelFormat Format => format;

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // The mask is resized from its stored size, 480×480 when estimated, to this bitmap's
            // size on every call; the resized copy is not kept.
            BitmapSource source = new ResizedBitmap(lazy.Value, this.PixelWidth, this.PixelHeight, interpolationType);

            if (source.Format != this.Format)
                source = new IppFormatConvertedBitmap(source, this.Format);

            source.CopyPixels(sourceRect, buffer, bufferSize, stride);
        }

        /// <summary>
        /// Classifies a region of the base source as all 0 (disjoint), all 255 (contains) or mixed;
        /// it reads the mask resized to the base source size.
        /// </summary>
        public ContainmentType Contains(Int32Rect roi)
        {
            // s and t map this bitmap's coordinates to the base size: base width 4000 over
            // pixelWidth 1000 gives s 4, so roi x 10 width 20 becomes x 40 width 80.
            double s = (double)base.PixelWidth / this.pixelWidth;
            double t = (double)base.PixelHeight / this.pixelHeight;

            Matrix m = Matrix.Identity;
            m.Scale(s, t);

            var t_rect = m.Transform(roi.AsRect()).AsInt32RectRound();
            using (var image = IppImage.Create(new ResizedBitmap(lazy.Value, base.PixelWidth, base.PixelHeight, interpolationType), t_rect))
            {
                int[] histo = IPP.Histogram_8u_C1R(image, image.Stride, image.Bounds, 256);

                var n = t_rect.Width * t_rect.Height;

                if (histo[0] == n)
                    return ContainmentType.Disjoint; // background
                else if (histo[255] == n)
                    return ContainmentType.Contains; // foreground
                else
                    return ContainmentType.Intersects;// both
            }
        }
    }
}
