/*
 * Computes a foreground/background segmentation of an Rgb24 image as a Gray8 bitmap, one requested
 * region at a time. CopyPixelsCore writes the optional mask into the caller's buffer, counts its
 * values with an IPP histogram and normalizes them to the four GrabCut labels. Masks that are
 * nearly all background, nearly all foreground, or made only of sure labels are resolved directly
 * without segmentation. Otherwise GrabCut init and evaluation passes run on the source pixels with
 * the buffer as the label mask, and the labels are then mapped to 0 or 255. Static lookup tables,
 * filled once per class, do the per-pixel mapping.
 */
using Telranix.SolneVo.Imaging.OpenCV;
using static Telranix.SolneVo.Imaging.IPP;
using System.Windows.Media;
using System.Windows;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Imaging;
using System.Threading;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class GrabCutBitmap : ChainedBitmap
    {
        public const byte GC_BGD = 0;  //  For sure background = 0,
        public const byte GC_FGD = 1;  //  For sure foreground = 1,
        public const byte GC_PR_BGD = 2;   //  Most probably background = 2,
        public const byte GC_PR_FGD = 3;   //  Most probably foreground = 3

        /// <summary>
        /// In bg, GC_FGD (1) and GC_PR_FGD (3) are odd and become 255; GC_BGD and GC_PR_BGD become
        /// 0, giving the final Gray8 output.
        /// </summary>
        static byte[] bg = new byte[256]; // odd->255, even->0
        static byte[] fg = new byte[256]; // 255->1, [128..254]->3, 0->0, other->2
        static byte[] foreground = new byte[256]; // [0..3]->same, other->2
        static byte[] background = new byte[256]; // [0..3]->same, other->3

        static GrabCutBitmap()
        {
            for (int i = 0; i < 256; ++i)
            {
                bg[i] = (byte)((i & 1) != 0 ? 255 : 0);
                fg[i] = i >= 128 ? (i == 255 ? GC_FGD : GC_PR_FGD) : (i == 0 ? GC_BGD : GC_PR_BGD);
                foreground[i] = (byte)(i < 4 ? i : 2);
                background[i] = (byte)(i < 4 ? i : 3);
            }
        }

        BitmapSource mask;
        int iterCount;
        /// <summary>
        /// When set and cancelled, CopyPixelsCore returns early and may leave the buffer partly
        /// processed.
        /// </summary>
        CancellationToken? token;

        public GrabCutBitmap(BitmapSource source, BitmapSource mask, int iterations = 5, CancellationToken? token = null) : base(source)
        {
            if (source.Format != PixelFormats.Rgb24 || source.Format == PixelFormats.Bgr24)
                throw new System.ArgumentException("source must be Rgb24");
            if (mask != null && mask.Format != PixelFormats.Gray8 && mask.Format != PixelFormats.Indexed8)
                throw new System.ArgumentException("source must be Gray8 or Indexed8");
            this.mask = mask;
            iterCount = iterations;
            this.token = token;
        }

        public override PixelFormat Format => PixelFormats.Gray8;

        /// <summary>
        /// The output buffer doubles as the GrabCut label mask, so every step below rewrites it in
        /// place.
        /// </summary>
        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            if (token?.IsCancellationRequested ?? false)
                return;

            // The buffer holds only the requested region, so its image starts at the origin rather
            // than at sourceRect's offset.
            var rect = sourceRect.OffsetTo(0, 0);
            var m = new IppImage(rect.Width, rect.Height, IppFormat.ippFormat_8u_C1, buffer, stride);

            // With no mask, whatever the buffer already contains is read as the labels.
            mask?.CopyPixels(sourceRect, buffer, bufferSize, stride);
            var histo = new int[4];
            var gch = System.Runtime.InteropServices.GCHandle.Alloc(histo, System.Runtime.InteropServices.GCHandleType.Pinned);
            // The code reads histo[k] as the count of pixels equal to k, so the sum falls short of
            // total when any pixel lies outside 0..3.
            IPP.Histogram_8u_C1R(buffer, stride, rect, gch.AddrOfPinnedObject(), 0, 5, 0f, 4f, true);
            gch.Free();

            int total = rect.Width * rect.Height;
            if (histo.Sum() != total)
            {
                // mask contains values other than 0, 1, 2, 3
                if (histo[0] == 0 && histo[1] == 0)
                {
                    // With no sure label at all, the whole region is treated as foreground.
                    IPP.Set_8u_C1R(255, m, m.Stride, rect);
                    return;
                }

                // some 2, some 3
                if (histo[0] > histo[1])
                    Lookup(m, background, rect);
                else
                    Lookup(m, foreground, rect);

                // recompute histogram
                histo = new int[4];
                gch = System.Runtime.InteropServices.GCHandle.Alloc(histo, System.Runtime.InteropServices.GCHandleType.Pinned);
                IPP.Histogram_8u_C1R(m, m.Stride, rect, gch.AddrOfPinnedObject(), 0, 5, 0f, 4f, true);
                gch.Free();

            }

            // A five-pixel tolerance: for a 100x100 region, 9995 or more background-labelled
            // pixels counts as all background.
            if (histo[0] + histo[2] >= total - 5)
            {
                // mask says everything is background 
                if (histo[2] != 0 || histo[3] != 0)
                    IPP.Set_8u_C1R(0, m, m.Stride, rect);
                return;
            }

            if (histo[1] + histo[3] >= total - 5)
            {
                // mask says everything is foreground
                IPP.Set_8u_C1R(255, m, m.Stride, rect);
                return;
            }

            // Only sure labels remain, so bg maps 1 to 255 and 0 to 0 without running GrabCut.
            if (histo[0] + histo[1] == total)
            {
                // no PR_FGD or PR_BGD
                Lookup(m, bg, rect);
                return;
            }

            IppImage bmp = null;
            // A direct pointer into the source is used when available; otherwise the region is
            // copied into a new IppImage.
            if (Source.TryGetBuffer(sourceRect.X, sourceRect.Y, out nint sbuffer, out int sstride))
                bmp = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_8u_C3, sbuffer, sstride);
            else
                bmp = new IppImage(Source, sourceRect);

            if (!(token?.IsCancellationRequested ?? false))
            {
                // Both colour models are allocated per call and disposed once the passes finish.
                var bgdmodel = new IppImage(1, 65, IppFormat.ippFormat_32f_C2);
                var fgdmodel = new IppImage(1, 65, IppFormat.ippFormat_32f_C2);

                CV.GrabCutInit_8u_C3C1R(bmp, bmp.Stride, buffer, stride, bmp.Bounds, fgdmodel, bgdmodel, 1);
                // Init counts as the first iteration, so iterCount 5 gives Init plus four Eval
                // passes; 1 or less gives Init only.
                for (int i = 1; i < iterCount; ++i)
                {
                    if (token?.IsCancellationRequested ?? false)
                        break;
                    CV.GrabCutEval_8u_C3C1R(bmp, bmp.Stride, buffer, stride, bmp.Bounds, fgdmodel, bgdmodel, 1);
                }

                bmp.Dispose();
                bgdmodel.Dispose();
                fgdmodel.Dispose();

                // After a cancellation the buffer keeps raw labels 0..3 instead of 0 or 255.
                if (!(token?.IsCancellationRequested ?? false))
                    Lookup(m, bg);
            }
        }

        /// <summary>
        /// Replaces each byte of the rectangle with lut[byte], row by row; an empty rect means the
        /// whole image.
        /// </summary>
        unsafe void Lookup(IppImage m, byte[] lut, Int32Rect sourceRect = default)
        {
            if (sourceRect == default)
                sourceRect = m.Bounds;

            for (int ny = 0; ny < sourceRect.Height; ++ny)
            {
                var p = (byte*)m.GetBuffer(sourceRect.X, sourceRect.Y + ny);
                for (int nx = 0; nx < sourceRect.Width; ++nx, ++p)
                {
                    *p = lut[*p];
                }
            }
        }

        /// <summary>
        /// Same table mapping as Lookup but reads from s and writes to d at identical coordinates,
        /// so both must cover the rectangle.
        /// </summary>
        unsafe void LookupCopy(IppImage s, IppImage d, byte[] lut, Int32Rect sourceRect = default)
        {
            if (sourceRect == default)
                sourceRect = s.Bounds;

            for (int ny = 0; ny < sourceRect.Height; ++ny)
            {
                var psrc = (byte*)s.GetBuffer(sourceRect.X, sourceRect.Y + ny);
                var pdst = (byte*)d.GetBuffer(sourceRect.X, sourceRect.Y + ny);
                for (int nx = 0; nx < sourceRect.Width; ++nx)
                    *pdst++ = lut[*psrc++];
            }
        }

    }
    /// <summary>
    /// Holds the same label tables and lookup helpers as GrabCutBitmap and records a cache, a level
    /// taken from it, an iteration count and an overlap.
    /// </summary>
    public class GrabCutRefineEdgesBitmap : ChainedBitmap
    {
        public const byte GC_BGD = 0;  //  For sure background = 0,
        public const byte GC_FGD = 1;  //  For sure foreground = 1,
        public const byte GC_PR_BGD = 2;   //  Most probably background = 2,
        public const byte GC_PR_FGD = 3;   //  Most probably foreground = 3

        static byte[] bg = new byte[256]; // odd->255, even->0
        static byte[] fg = new byte[256]; // 255->1, [128..254]->3, 0->0, other->2
        static byte[] foreground = new byte[256]; // [0..3]->same, other->2
        static byte[] background = new byte[256]; // [0..3]->same, other->3

        static GrabCutRefineEdgesBitmap()
        {
            for (int i = 0; i < 256; ++i)
            {
                bg[i] = (byte)((i & 1) != 0 ? 255 : 0);
                fg[i] = i >= 128 ? (i == 255 ? GC_FGD : GC_PR_FGD) : (i == 0 ? GC_BGD : GC_PR_BGD);
                foreground[i] = (byte)(i < 4 ? i : 2);
                background[i] = (byte)(i < 4 ? i : 3);
            }
        }

        GrabCutCache cache;
        int level;
        int iterCount;
        int overlap;

        public GrabCutRefineEdgesBitmap(BitmapSource source, GrabCutCache cache, double scale, int iterations = 1, int overlap = 0) : base(source)
        {
            this.cache = cache;
            // With no cache, level stays 0.
            if (cache != null)
            {
                level = cache.GetLevel(scale);
            }
            iterCount = iterations;
            this.overlap = overlap;
        }

        unsafe void Lookup(IppImage m, byte[] lut, Int32Rect sourceRect = default)
        {
            if (sourceRect == default)
                sourceRect = m.Bounds;

            for (int ny = 0; ny < sourceRect.Height; ++ny)
            {
                var p = (byte*)m.GetBuffer(sourceRect.X, sourceRect.Y + ny);
                for (int nx = 0; nx < sourceRect.Width; ++nx, ++p)
                {
                    *p = lut[*p];
                }
            }
        }

        unsafe void LookupCopy(IppImage s, IppImage d, byte[] lut, Int32Rect sourceRect = default)
        {
            if (sourceRect == default)
                sourceRect = s.Bounds;

            for (int ny = 0; ny < sourceRect.Height; ++ny)
            {
                var psrc = (byte*)s.GetBuffer(sourceRect.X, sourceRect.Y + ny);
                var pdst = (byte*)d.GetBuffer(sourceRect.X, sourceRect.Y + ny);
                for (int nx = 0; nx < sourceRect.Width; ++nx)
                    *pdst++ = lut[*psrc++];
            }
        }

    }
}
