/*
 * Computes a foreground colour image from a source image and its alpha matte by coarse-to-fine
 * multi-level estimation. Each instance holds a half-size copy of itself, built in the
 * constructor, down to a 1×1 level. Estimate at a level asks the coarser level for F and B over
 * the matching region, upsamples them with nearest-neighbour resizing as a starting guess, and
 * refines them with paired solver passes. Static overloads do the same recursion on in-memory
 * IppImage buffers, and CopyPixelsCore uses the 32-bit one to fill the requested pixels with the
 * foreground.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class FMLFEBitmap : ChainedBitmap
    {
        /// <summary>
        /// Alpha matte read alongside Source; Estimate and CopyPixelsCore crop it with the same
        /// rectangle and border as the image, so pixel (x, y) of both refer to the same location.
        /// </summary>
        private BitmapSource alpha;
        /// <summary>
        /// Next coarser level, about half the size of this one; null once this level is 1×1, which
        /// ends the recursion in the instance Estimate overloads.
        /// </summary>
        private FMLFEBitmap componentSource;
        /// <summary>
        /// 10 for images no larger than 32×32, 2 otherwise; halved to give the refinement loop
        /// count and, plus one, used as the border width in the out overloads.
        /// </summary>
        private int componentRadius;
        /// <summary>
        /// Passed unchanged to every solver pass at this level; the static Estimate documents it as
        /// the largest step one pass may take.
        /// </summary>
        private float omega;
        /// <summary>
        /// Regularizer handed to the solver with omega; the static Estimate documents it as a value
        /// that must stay above zero.
        /// </summary>
        private float reg;
        /// <summary>
        /// Backs UseOpenMP; every instance Estimate overload passes it to the solver at this level,
        /// while coarser levels read their own flag.
        /// </summary>
        private bool useOpenMP;
        /// <summary>
        /// Border width, set to 1, that CopyPixelsCore adds around the cropped image, alpha, F and
        /// B buffers.
        /// </summary>
        private int resizing;

        /// <summary>
        /// Chooses componentRadius with the same 32-pixel rule as GetIterations and then builds the
        /// whole pyramid at once, since each child constructor builds its own child. A 100×60 image
        /// yields levels 50×30, 25×15, 13×8, 7×4, 4×2, 2×1 and 1×1; the first stays at radius 2
        /// while the smaller ones get 10.
        /// </summary>
        public FMLFEBitmap(BitmapSource image, BitmapSource alpha, float omega = 0.1f, float reg = 0.005f)
            : base(image)
        {
            // 2 iterations for big images, 10 for small ones
            componentRadius = image.PixelWidth <= 32 && image.PixelHeight <= 32 ? 10 : 2;
            this.alpha = alpha;
            this.omega = omega;
            this.reg = reg;
            resizing = 1;

            // Only a 1×1 level is left without a child; any wider or taller level gets one.
            if (image.PixelWidth > 1 || image.PixelHeight > 1)
            {
                // Adding 1 before the shift rounds the half up, so 5 becomes 3 and 1 stays 1, and
                // no dimension ever reaches 0.
                var w = (image.PixelWidth + 1) >> 1;
                var h = (image.PixelHeight + 1) >> 1;
                // The child image and alpha are each downscaled with ippSuper and then held in
                // memory through IppMemoryBitmap before the child level is constructed.
                componentSource = new FMLFEBitmap(new IppMemoryBitmap(new ResizedBitmap(image, w, h, IppiInterpolationType.ippSuper)),
                    new IppMemoryBitmap(new ResizedBitmap(alpha, w, h, IppiInterpolationType.ippSuper)), omega, reg);
            }
        }

        public bool UseOpenMP
        {
            get { return useOpenMP; }
            set { useOpenMP = value; }
        }

        /// <summary>
        /// Fills caller-owned F and B for sourceRect; they must already be sourceRect-sized 32f_C4
        /// buffers. With no extra border the solver sees only pixels inside sourceRect, so the
        /// result near the rectangle edges can differ from the bordered overloads.
        /// </summary>
        public void Estimate(Int32Rect sourceRect, IppImage F, IppImage B)
        {
            // Estimates source
            int iterations = componentRadius / 2;
            // No padding is requested, so the SafeInflate below leaves the rectangle as it is and
            // sourceB stays unused.
            int border = 0;

            if (componentSource != null)
            {
                Int32Thickness sourceB = new Int32Thickness();
                // SafeInflate clips to this.Size(), keeping the region inside the bitmap.
                Int32Rect componentRect =
                    sourceRect.SafeInflate((Int32Thickness)border, this.Size(), out sourceB);

                Int32Thickness componentSourceBorder;
                Int32Rect componentSourceRect;
                // Maps the region at this level to the rectangle of the coarser level that
                // nearest-neighbour upscaling reads from.
                IPP.ResizeGetSrcRoi_32f(componentSource.Size(), this.Size(), componentRect,
                    IppiInterpolationType.ippNearest, out componentSourceRect, out componentSourceBorder);
                IppImage componentF = new IppImage(componentSourceRect.Width, componentSourceRect.Height, IppFormat.ippFormat_32f_C4, default(Int32Thickness), true);
                IppImage componentB = new IppImage(componentSourceRect.Width, componentSourceRect.Height, IppFormat.ippFormat_32f_C4, default(Int32Thickness), true);
                // Recursing first means the coarsest levels are solved before this one starts, and
                // every level down to 1×1 runs its own loop.
                componentSource.Estimate(componentSourceRect, componentF, componentB);

                // Upsamples the coarse foreground into F as the starting guess for this level's
                // solver passes; the coarse buffer can be freed right after.
                IPP.Resize_32f(componentF, componentSource.Size(), componentF.Stride, F, this.Size(),
                    F.Stride, componentRect.TopLeft(), componentRect.Size(), 4, IppiInterpolationType.ippNearest,
                    1.0f / 3.0f, 1.0f / 3.0f,
                    3, IppiBorderType.ippBorderRepl);
                componentF.Dispose();

                IPP.Resize_32f(componentB, componentSource.Size(), componentB.Stride, B, this.Size(),
                    B.Stride, componentRect.TopLeft(), componentRect.Size(), 4, IppiInterpolationType.ippNearest,
                    1.0f / 3.0f, 1.0f / 3.0f,
                    3, IppiBorderType.ippBorderRepl);
                componentB.Dispose();

                // The clones act as the second half of a ping-pong pair: one pass reads F/B and
                // writes fb/bb, the next reads fb/bb and writes back into F/B.
                IppImage fb = F.Clone();
                IppImage bb = B.Clone();

                using (IppImage ipp_I = IppImage.Create(Source, sourceRect, (Int32Thickness)border, IppFormat.ippFormat_32f_C4))
                using (IppImage ipp_A = IppImage.Create(alpha, sourceRect, (Int32Thickness)border, IppFormat.ippFormat_32f_C1))
                {
                    // componentRadius 10 gives 5 loops and 10 solver passes; 2 gives 1 loop and 2
                    // passes. Because passes come in pairs, the last result always lands in F and
                    // B and the scratch copies can be dropped.
                    for (int count = 0; count < iterations; count++)
                    {
                        // 1st "half-iteration"
                        IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(
                            ipp_I, ipp_I.Stride, ipp_A, ipp_A.Stride,
                            F, F.Stride, B, B.Stride, fb, fb.Stride, bb, bb.Stride, ipp_I.BoundsWithBorder,
                            omega, reg, UseOpenMP);

                        // 2nd "half-iteration"
                        IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(
                            ipp_I, ipp_I.Stride, ipp_A, ipp_A.Stride,
                            fb, fb.Stride, bb, bb.Stride, F, F.Stride, B, B.Stride, ipp_I.BoundsWithBorder,
                            omega, reg, UseOpenMP);
                    }
                }

                // Released by hand in this branch, whereas the 1×1 branch below scopes them with
                // using.
                fb.Dispose();
                bb.Dispose();
            }
            else
            {
                // The coarsest level has nothing to upsample, so both estimates start from
                // all-zero pixels, border included.
                IPP.Set_32f_C4R(new float[4], F, F.Stride, F.BoundsWithBorder);
                IPP.Set_32f_C4R(new float[4], B, B.Stride, B.BoundsWithBorder);

                using (IppImage fb = F.Clone())
                using (IppImage bb = B.Clone())
                using (IppImage ipp_I = IppImage.Create(Source, sourceRect, (Int32Thickness)border, IppFormat.ippFormat_32f_C4))
                using (IppImage ipp_A = IppImage.Create(alpha, sourceRect, (Int32Thickness)border, IppFormat.ippFormat_32f_C1))
                {
                    for (int count = 0; count < iterations; count++)
                    {
                        // 1st "half-iteration"
                        IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(
                            ipp_I, ipp_I.Stride, ipp_A, ipp_A.Stride,
                            F, F.Stride, B, B.Stride, fb, fb.Stride, bb, bb.Stride, ipp_I.BoundsWithBorder,
                            omega, reg, UseOpenMP);

                        // 2nd "half-iteration"
                        IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(
                            ipp_I, ipp_I.Stride, ipp_A, ipp_A.Stride,
                            fb, fb.Stride, bb, bb.Stride, F, F.Stride, B, B.Stride, ipp_I.BoundsWithBorder,
                            omega, reg, UseOpenMP);
                    }
                }
            }
        }

        /// <summary>
        /// Like the previous overload but allocates F and B itself, padded by componentRadius + 1
        /// pixels so the solver has neighbours past the rectangle edges. The caller owns the
        /// returned images and must dispose them.
        /// </summary>
        public void Estimate(Int32Rect sourceRect, out IppImage F, out IppImage B)
        {
            // Estimates source
            int iterations = componentRadius / 2;
            // Large levels pad by 3 pixels, levels up to 32×32 by 11.
            int border = componentRadius + 1;

            if (componentSource != null)
            {
                Int32Thickness sourceB = new Int32Thickness();
                // sourceB receives the border actually granted; near the bitmap edge a side can be
                // smaller than requested, and the buffers below use that value.
                Int32Rect componentRect =
                    sourceRect.SafeInflate((Int32Thickness)border, this.Size(), out sourceB);

                Int32Thickness componentSourceBorder;
                Int32Rect componentSourceRect;
                IPP.ResizeGetSrcRoi_32f(componentSource.Size(), this.Size(), componentRect,
                    IppiInterpolationType.ippNearest, out componentSourceRect, out componentSourceBorder);
                IppImage componentF;
                IppImage componentB;
                componentSource.Estimate(componentSourceRect, out componentF, out componentB);

                // F and B get the clipped border, so their bordered area matches the inflated
                // componentRect.
                F = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C4, sourceB, true);
                B = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C4, sourceB, true);

                // Indexing at (-Left, -Top) points at the top-left corner of the border, so the
                // upsampled guess fills the border as well as the interior.
                IPP.Resize_32f(componentF, componentSource.Size(), componentF.Stride, F[-sourceB.Left, -sourceB.Top],
                    this.Size(),
                    F.Stride, componentRect.TopLeft(), componentRect.Size(), 4, IppiInterpolationType.ippNearest,
                    1.0f / 3.0f, 1.0f / 3.0f,
                    3, IppiBorderType.ippBorderRepl);
                componentF.Dispose();

                IPP.Resize_32f(componentB, componentSource.Size(), componentB.Stride, B[-sourceB.Left, -sourceB.Top],
                    this.Size(),
                    B.Stride, componentRect.TopLeft(), componentRect.Size(), 4, IppiInterpolationType.ippNearest,
                    1.0f / 3.0f, 1.0f / 3.0f,
                    3, IppiBorderType.ippBorderRepl);
                componentB.Dispose();

                IppImage fb = F.Clone();
                IppImage bb = B.Clone();

                // Image and alpha are cropped with the same clipped border as F and B, so solving
                // over BoundsWithBorder covers exactly the area the upsample filled.
                using (IppImage ipp_I = IppImage.Create(Source, sourceRect, sourceB, IppFormat.ippFormat_32f_C4))
                using (IppImage ipp_A = IppImage.Create(alpha, sourceRect, sourceB, IppFormat.ippFormat_32f_C1))
                {
                    for (int count = 0; count < iterations; count++)
                    {
                        // 1st "half-iteration"
                        IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(
                            ipp_I, ipp_I.Stride, ipp_A, ipp_A.Stride,
                            F, F.Stride, B, B.Stride, fb, fb.Stride, bb, bb.Stride, ipp_I.BoundsWithBorder,
                            omega, reg, UseOpenMP);

                        // 2nd "half-iteration"
                        IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(
                            ipp_I, ipp_I.Stride, ipp_A, ipp_A.Stride,
                            fb, fb.Stride, bb, bb.Stride, F, F.Stride, B, B.Stride, ipp_I.BoundsWithBorder,
                            omega, reg, UseOpenMP);
                    }
                }

                fb.Dispose();
                bb.Dispose();
            }
            else
            {
                // 1×1 result images for the coarsest level; the solver then works over
                // ipp_I.Bounds with no border.
                F = new IppImage(1, 1, IppFormat.ippFormat_32f_C4, default(Int32Thickness), true);
                B = new IppImage(1, 1, IppFormat.ippFormat_32f_C4, default(Int32Thickness), true);

                using (IppImage fb = F.Clone())
                using (IppImage bb = B.Clone())
                using (IppImage ipp_I = IppImage.Create(Source, sourceRect, (Int32Thickness)0, IppFormat.ippFormat_32f_C4))
                using (IppImage ipp_A = IppImage.Create(alpha, sourceRect, (Int32Thickness)0, IppFormat.ippFormat_32f_C1))
                {
                    for (int count = 0; count < iterations; count++)
                    {
                        // 1st "half-iteration"
                        IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(
                            ipp_I, ipp_I.Stride, ipp_A, ipp_A.Stride,
                            F, F.Stride, B, B.Stride, fb, fb.Stride, bb, bb.Stride, ipp_I.Bounds, omega, reg, UseOpenMP);

                        // 2nd "half-iteration"
                        IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(
                            ipp_I, ipp_I.Stride, ipp_A, ipp_A.Stride,
                            fb, fb.Stride, bb, bb.Stride, F, F.Stride, B, B.Stride, ipp_I.Bounds, omega, reg, UseOpenMP);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the bordered image, alpha, foreground and background used at this level, padded
        /// by the caller's radius plus componentRadius + 1. The caller must dispose all four. On a
        /// 1×1 level the body is skipped and every output stays null.
        /// </summary>
        public void Estimate(Int32Rect sourceRect, out IppImage I, out IppImage A, out IppImage F, out IppImage B,
            int radius)
        {
            int iterations = componentRadius / 2;
            // For a level larger than 32×32 a caller radius of 4 becomes 4 + 2 + 1 = 7.
            radius += componentRadius + 1;
            // Assigning null first satisfies the out parameters on the path that skips the work.
            I = A = F = B = null;

            if (componentSource != null)
            {
                Int32Thickness borderResult = default(Int32Thickness);
                // borderResult holds the padding that fits inside the bitmap, which may be less
                // than radius on sides near the bitmap edge.
                Int32Rect sourceRectB = sourceRect.SafeInflate((Int32Thickness)radius, this.Size(), out borderResult);

                Int32Thickness componentSourceBorder;
                Int32Rect componentSourceRect;
                IPP.ResizeGetSrcRoi_32f(componentSource.Size(), this.Size(), sourceRectB,
                    IppiInterpolationType.ippNearest, out componentSourceRect, out componentSourceBorder);
                IppImage componentF;
                IppImage componentB;
                componentSource.Estimate(componentSourceRect, out componentF, out componentB);

                // Marked in/out because the buffers start as the upsampled guess and are
                // overwritten in place by the passes.
                F = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C4, borderResult, true); // in/out
                B = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C4, borderResult, true); // in/out

                IPP.Resize_32f(componentF, componentSource.Size(), componentF.Stride, F[-borderResult.Left, -borderResult.Top],
                    this.Size(), F.Stride, sourceRectB.TopLeft(), sourceRectB.Size(), 4, IppiInterpolationType.ippNearest, 1.0f / 3.0f, 1.0f / 3.0f,
                    3, IppiBorderType.ippBorderRepl);
                componentF.Dispose();

                IPP.Resize_32f(componentB, componentSource.Size(), componentB.Stride, B[-borderResult.Left, -borderResult.Top],
                    this.Size(), B.Stride, sourceRectB.TopLeft(), sourceRectB.Size(), 4, IppiInterpolationType.ippNearest, 1.0f / 3.0f, 1.0f / 3.0f,
                    3, IppiBorderType.ippBorderRepl);
                componentB.Dispose();

                I = IppImage.Create(Source, sourceRect, (Int32Thickness)radius, IppFormat.ippFormat_32f_C4);
                A = IppImage.Create(alpha, sourceRect, (Int32Thickness)radius, IppFormat.ippFormat_32f_C1);
                IppImage fb = F.Clone();
                IppImage bb = B.Clone();

                // Same paired passes as the other overloads, so the refined values end in F and B.
                for (int count = 0; count < iterations; count++)
                {
                    // 1st "half-iteration"
                    IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(
                        I, I.Stride, A, A.Stride,
                        F, F.Stride, B, B.Stride, fb, fb.Stride, bb, bb.Stride, I.BoundsWithBorder,
                        omega, reg, UseOpenMP);

                    // 2nd "half-iteration"
                    IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(
                        I, I.Stride, A, A.Stride,
                        fb, fb.Stride, bb, bb.Stride, F, F.Stride, B, B.Stride, I.BoundsWithBorder,
                        omega, reg, UseOpenMP);
                }

                fb.Dispose();
                bb.Dispose();
            }
        }

        /// <summary>
        /// Loop count for a level: both sides at or under small_size give n_small_iterations,
        /// otherwise n_big_iterations. With defaults, 32×20 gives 10 and 33×10 gives 2.
        /// </summary>
        public static int GetIterations(Int32Size size, int n_small_iterations = 10, int n_big_iterations = 2, int small_size = 32)
        {
            if (size.Width <= small_size && size.Height <= small_size)
            {
                return n_small_iterations; // 10
            }
            else
            {
                return n_big_iterations; // 2
            }
        }

        /// <summary>
        /// Multi-level foreground estimator
        /// </summary>
        /// <param name="I">source image. 32f_C4 - RGBU in [0,1] (not premultiplied)</param>
        /// <param name="A">source alpha image of unknown region to process. 32f_C1 = [0, 1]</param>
        /// <param name="F">foreground image 32f_C4 - RGBU in [0,1] (not premultiplied)</param>
        /// <param name="B">background image 32f_C4 - RGBU in [0,1] (not premultiplied)</param>
        /// <param name="omega">max allowed step size for one iteration</param>
        /// <param name="reg">linear system regularizer (> 0 always for stability)</param>
        /// <param name="useOpenMP">decide to use OpenMP or not</param>
        public static void Estimate(IppImage I, IppImage A, IppImage F, IppImage B, float omega = 0.1f,
            float reg = 0.005f, bool useOpenMP = false)
        {
            int iterations = GetIterations(I.Size) / 2;

            // The recursion ends at 1×1, as in the constructor.
            if (I.Width > 1 || I.Height > 1)
            {
                //Calculate small image
                int w = (I.Width + 1) >> 1;
                // Rounding up as in the constructor, e.g. 7×3 becomes 4×2.
                int h = (I.Height + 1) >> 1;
                // Nearest-neighbour downscaling, where the bitmap pyramid uses ippSuper.
                IppImage small_I = IppImage.ResizeNearest(I, new Int32Size(w, h));
                IppImage small_A = IppImage.ResizeNearest(A, new Int32Size(w, h));
                IppImage small_F = new IppImage(w, h, IppFormat.ippFormat_32f_C4, default(Int32Thickness), true);
                IppImage small_B = new IppImage(w, h, IppFormat.ippFormat_32f_C4, default(Int32Thickness), true);
                // The coarser level is solved fully first; its F and B then seed this level.
                Estimate(small_I, small_A, small_F, small_B, omega, 0.005f);

                //Cleanup
                small_I.Dispose();
                small_A.Dispose();
                //Resize to fit destination
                IPP.Resize_32f(small_F, small_F.Size, small_F.Stride, F, F.Size,
                    F.Stride, new Int32Point(0, 0), F.Size, 4,
                    IppiInterpolationType.ippNearest,
                    1.0f / 3.0f, 1.0f / 3.0f,
                    3, IppiBorderType.ippBorderRepl);

                // The coarse foreground is released once it has been upsampled into F; the same
                // happens for the background below.
                small_F.Dispose();

                IPP.Resize_32f(small_B, small_B.Size, small_B.Stride, B, B.Size,
                    B.Stride, new Int32Point(0, 0), B.Size, 4,
                    IppiInterpolationType.ippNearest,
                    1.0f / 3.0f, 1.0f / 3.0f,
                    3, IppiBorderType.ippBorderRepl);

                small_B.Dispose();

                // Scratch copies for the ping-pong passes, released after the loop.
                IppImage fb = F.Clone();
                IppImage bb = B.Clone();

                // The solver runs over I.Bounds, so any border F or B may have is left out of the
                // passes.
                for (int count = 0; count < iterations; count++)
                {
                    IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(I, I.Stride, A, A.Stride, F,
                        F.Stride,
                        B, B.Stride, fb, fb.Stride, bb, bb.Stride, I.Bounds, omega, reg, useOpenMP);
                    IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(I, I.Stride, A, A.Stride, fb,
                        fb.Stride,
                        bb, bb.Stride, F, F.Stride, B, B.Stride, I.Bounds, omega, reg, useOpenMP);
                }

                fb.Dispose();
                bb.Dispose();
            }
            else
            {
                // Without a coarser guess, F and B start at zero.
                IPP.Set_32f_C4R(new float[4], F, F.Stride, F.Bounds);
                IPP.Set_32f_C4R(new float[4], B, B.Stride, B.Bounds);

                IppImage fb = F.Clone();
                IppImage bb = B.Clone();

                for (int count = 0; count < iterations; count++)
                {
                    // The 1×1 level passes false for OpenMP whatever the caller set.
                    IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(I, I.Stride, A, A.Stride, F,
                        F.Stride,
                        B, B.Stride, fb, fb.Stride, bb, bb.Stride, I.Bounds, omega, reg, false);
                    IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(I, I.Stride, A, A.Stride, fb,
                        fb.Stride,
                        bb, bb.Stride, F, F.Stride, B, B.Stride, I.Bounds, omega, reg, false);
                }

                fb.Dispose();
                bb.Dispose();
            }
        }

        /// <summary>
        /// Multi-level foreground estimator
        /// </summary>
        /// <param name="I">source image. 8u_C3 - RGB</param>
        /// <param name="A">source alpha image of unknown region to process. 32f_C1 = [0, 1]</param>
        /// <param name="F">foreground image 8u_C3 - RGB</param>
        /// <param name="B">background image 8u_C3 - RGB</param>
        /// <param name="omega">max allowed step size for one iteration</param>
        /// <param name="reg">linear system regularizer (> 0 always for stability)</param>
        /// <param name="useOpenMP">decide to use OpenMP or not</param>
        public static void Estimate_8u_C3R(IppImage I, IppImage A, IppImage F, IppImage B, float omega = 0.1f,
            float reg = 0.005f, bool useOpenMP = false)
        {
            // Same loop count rule as the 32-bit version.
            int iterations = GetIterations(I.Size) / 2;

            if (I.Width > 1 || I.Height > 1)
            {
                // Calculate small image
                int w = (I.Width + 1) >> 1;
                int h = (I.Height + 1) >> 1;
                IppImage small_I = IppImage.ResizeNearest(I, new Int32Size(w, h));
                IppImage small_A = IppImage.ResizeNearest(A, new Int32Size(w, h));
                // Coarse F and B use the 8-bit three-channel layout of the inputs, matching the
                // 3-channel resize below.
                IppImage small_F = new IppImage(w, h, IppFormat.ippFormat_8u_C3, default(Int32Thickness), true);
                IppImage small_B = new IppImage(w, h, IppFormat.ippFormat_8u_C3, default(Int32Thickness), true);
                // Recurses into the 8-bit variant so every level uses the same pixel format.
                Estimate_8u_C3R(small_I, small_A, small_F, small_B, omega, 0.005f);

                // Cleanup
                small_I.Dispose();
                small_A.Dispose();

                // Resize to fit destination
                IPP.Resize_8u(small_F, small_F.Size, small_F.Stride, F, F.Size,
                    F.Stride, new Int32Point(0, 0), F.Size, 3,
                    IppiInterpolationType.ippNearest,
                    1.0f / 3.0f, 1.0f / 3.0f,
                    3, IppiBorderType.ippBorderRepl);

                // Freed after its upsampled copy has been written into F.
                small_F.Dispose();

                IPP.Resize_8u(small_B, small_B.Size, small_B.Stride, B, B.Size,
                    B.Stride, new Int32Point(0, 0), B.Size, 3,
                    IppiInterpolationType.ippNearest,
                    1.0f / 3.0f, 1.0f / 3.0f,
                    3, IppiBorderType.ippBorderRepl);

                small_B.Dispose();

                IppImage fb = F.Clone();
                IppImage bb = B.Clone();

                for (int count = 0; count < iterations; count++)
                {
                    IPP.FastMultiLevelForegroundEstimationComputeLevel_8u_C3R(I, I.Stride, A, A.Stride, F,
                        F.Stride,
                        B, B.Stride, fb, fb.Stride, bb, bb.Stride, I.Bounds, omega, reg, useOpenMP);
                    IPP.FastMultiLevelForegroundEstimationComputeLevel_8u_C3R(I, I.Stride, A, A.Stride, fb,
                        fb.Stride,
                        bb, bb.Stride, F, F.Stride, B, B.Stride, I.Bounds, omega, reg, useOpenMP);
                }

                fb.Dispose();
                bb.Dispose();
            }
            else
            {
                // Zero bytes in all three channels form the starting guess at the coarsest level.
                IPP.Set_8u_C3R(new byte[3], F, F.Stride, F.Bounds);
                IPP.Set_8u_C3R(new byte[3], B, B.Stride, B.Bounds);

                IppImage fb = F.Clone();
                IppImage bb = B.Clone();

                // Two passes per loop, ending in F and B as in the 32-bit version.
                for (int count = 0; count < iterations; count++)
                {
                    IPP.FastMultiLevelForegroundEstimationComputeLevel_8u_C3R(I, I.Stride, A, A.Stride, F,
                        F.Stride,
                        B, B.Stride, fb, fb.Stride, bb, bb.Stride, I.Bounds, omega, reg, false);
                    IPP.FastMultiLevelForegroundEstimationComputeLevel_8u_C3R(I, I.Stride, A, A.Stride, fb,
                        fb.Stride,
                        bb, bb.Stride, F, F.Stride, B, B.Stride, I.Bounds, omega, reg, false);
                }

                fb.Dispose();
                bb.Dispose();
            }
        }

        /// <summary>
        /// Serves pixel requests by cropping image and alpha to sourceRect with a one-pixel border
        /// and running the static 32-bit estimator on them. The instance pyramid is not used here;
        /// the static method builds its own by nearest-neighbour downscaling.
        /// </summary>
        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            // The border width comes from the resizing field; F and B below get the same border so
            // all four buffers line up.
            using (IppImage ipp_I = IppImage.Create(Source, sourceRect, (Int32Thickness)resizing, IppFormat.ippFormat_32f_C4))
            using (IppImage ipp_A = IppImage.Create(alpha, sourceRect, (Int32Thickness)resizing, IppFormat.ippFormat_32f_C1))
            using (IppImage ipp_F = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C4, (Int32Thickness)resizing, true))
            using (IppImage ipp_B = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_C4, (Int32Thickness)resizing, true))
            {
                // omega, reg and UseOpenMP from this instance go to the top level of the static
                // recursion.
                Estimate(ipp_I, ipp_A, ipp_F, ipp_B, omega, reg, UseOpenMP);
                // Only the foreground is converted into the caller's buffer, from 32f_C4 to this
                // bitmap's pixel format; the background estimate is discarded when the using block
                // ends.
                IPP.Convert(ipp_F, ipp_F.Stride, ipp_F.Format, buffer, stride, IPP.GetIppFormat(Format), ipp_F.Bounds);
            }
        }
    }
}
