/*
 * Presents an image and its alpha matte as a bitmap whose pixels are the estimated foreground
 * colours, computed when pixels are copied. Both copy paths crop image and matte to the requested
 * rectangle and run the same coarse-to-fine estimation as FastMultiLevelForegroundEstimation,
 * using the tuning values held in the fields. They then write 8-bit three-channel results straight
 * into caller memory. The CopyPixelsCore override writes the foreground only, while CopyPixels
 * also writes the background to a second buffer. Estimates are kept as three floats per pixel and
 * updated in place during each sweep.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public class ForegroundEstimatedBitmap : ChainedBitmap
    {
        /// <summary>
        /// The matte is cropped with the same rectangle as the image, so matte pixel (x, y) pairs
        /// with image pixel (x, y).
        /// </summary>
        private BitmapSource m_Alpha;

        /// <summary>
        /// Levels no larger than m_small_size on both sides get m_n_small_iterations sweeps, and
        /// larger ones get m_n_big_iterations. m_regularization is the base weight of every
        /// neighbour, and m_omega scales the extra weight from an alpha difference; a positive
        /// m_regularization keeps each per-pixel system solvable.
        /// </summary>
        private int m_small_size = 32;
        private float m_omega = 0.1f;
        private float m_regularization = 0.005f;
        private int m_n_small_iterations = 10;
        private int m_n_big_iterations = 2;

        /// <summary>
        /// The matte is only stored; nothing is computed until pixels are copied.
        /// </summary>
        public ForegroundEstimatedBitmap(BitmapSource image, BitmapSource alpha)
            : base(image)
        {
            m_Alpha = alpha;
        }

        /// <summary>
        /// Fills buffer with the estimated foreground of sourceRect, three bytes per pixel in RGB
        /// order, with rows stride bytes apart.
        /// </summary>
        protected override void CopyPixelsCore(Int32Rect sourceRect,
                                                    IntPtr buffer,
                                                    int bufferSize,
                                                    int stride)
        {
            IppImage input_image;
            // The image is read as 8u C3 RGB and the matte as one byte per pixel, both cropped to
            // sourceRect with no border; the using blocks release them on every exit.
            using (input_image = IppImage.Create(Source, sourceRect, new Int32Thickness(), IppFormat.ippFormat_8u_C3, IppChannelOrder.ippChannelOrderRGB))
            {
                IppImage input_alpha;
                using (input_alpha = IppImage.Create(m_Alpha, sourceRect, new Int32Thickness(), IppFormat.ippFormat_8u_C1, IppChannelOrder.ippChannelOrderUnknown))
                {
                    int nHeight = input_image.Height;
                    int nWidth = input_image.Width;

                    IppImage input_fgd = new IppImage(1, 1, IppFormat.ippFormat_32f_C3);
                    IppImage input_bgd = new IppImage(1, 1, IppFormat.ippFormat_32f_C3);

                    // Sizes grow as round(W^(ns/nScales)) from 1x1 to the full crop: a 100x60
                    // rectangle gives nScales = ceil(log2 100) = 7 and a 4x3 level at ns = 2.
                    int nScales = (int)Math.Ceiling(Math.Log(Math.Max(nWidth, nHeight), 2.0));

                    for (int ns = 0; ns <= nScales; ns++)
                    {
                        int nwidth = (int)Math.Round(Math.Pow(nWidth, (double)ns / (double)nScales));
                        int nheight = (int)Math.Round(Math.Pow(nHeight, (double)ns / (double)nScales));

                        IppImage input_image_resized = IppImage.ResizeSuper(input_image, new Int32Size(nwidth, nheight));
                        IppImage input_alpha_resized = IppImage.ResizeSuper(input_alpha, new Int32Size(nwidth, nheight));

                        IppImage input_fgd_resized = IppImage.ResizeNearest(input_fgd, new Int32Size(nwidth, nheight));
                        IppImage input_bgd_resized = IppImage.ResizeNearest(input_bgd, new Int32Size(nwidth, nheight));

                        int numChannel = 3;

                        int niter;
                        // With the defaults, the 100x60 example reaches 27x19 at ns = 5 and gets
                        // 10 sweeps up to there. Its 52x33 and 100x60 levels exceed 32 and get 2
                        // each.
                        if (nwidth > m_small_size || nheight > m_small_size)
                        {
                            niter = m_n_big_iterations;
                        }
                        else
                        {
                            niter = m_n_small_iterations;
                        }

                        // AA is the right-hand side of the 2x2 system per channel, row 0
                        // foreground and row 1 background; deltaX and deltaY give the left, right,
                        // upper and lower neighbours.
                        float[,] AA = new float[2, numChannel];
                        int[] deltaX = new int[4] { -1, 1, 0, 0 };
                        int[] deltaY = new int[4] { 0, 0, -1, 1 };

                        for (int iteration = 0; iteration < niter; iteration++)
                        {
                            for (int j = 0; j < nheight; j++)
                            {
                                unsafe
                                {
                                    // Row pointers: the image has three bytes per pixel, the matte
                                    // one byte and the estimates three floats, matching the steps
                                    // at the end of the column loop.
                                    byte* ptrImageRow = (byte*)input_image_resized[j];
                                    byte* ptrAlphaRow = (byte*)input_alpha_resized[j];
                                    float* ptrFgdRow = (float*)input_fgd_resized[j];
                                    float* ptrBgdRow = (float*)input_bgd_resized[j];

                                    // For each columns
                                    for (int i = 0; i < nwidth; ++i)
                                    {
                                        // Solves the same least-squares system as
                                        // FastMultiLevelForegroundEstimation.Compute: alpha*F +
                                        // (1-alpha)*B is matched to the observed colour, while F
                                        // and B are pulled toward each neighbour's current
                                        // estimate.
                                        float alpha = ptrAlphaRow[0] / 255.0f;
                                        float alpha_m = 1.0f - alpha;

                                        float alpha_xx = alpha * alpha;
                                        float alpha_xy = alpha * alpha_m;
                                        float alpha_yy = alpha_m * alpha_m;

                                        AA[0, 0] = alpha * ptrImageRow[0] / 255.0f;
                                        AA[1, 0] = alpha_m * ptrImageRow[0] / 255.0f;

                                        AA[0, 1] = alpha * ptrImageRow[1] / 255.0f;
                                        AA[1, 1] = alpha_m * ptrImageRow[1] / 255.0f;

                                        AA[0, 2] = alpha * ptrImageRow[2] / 255.0f;
                                        AA[1, 2] = alpha_m * ptrImageRow[2] / 255.0f;

                                        for (int k = 0; k < 4; k++)
                                        {
                                            // A border pixel is its own neighbour. Because updates
                                            // are in place, left and upper neighbours already hold
                                            // this sweep's values, while right and lower ones
                                            // still hold the previous sweep's.
                                            int iNeighbour = IntHelper.Clamp(i + deltaX[k], 0, nwidth - 1);
                                            int jNeighbour = IntHelper.Clamp(j + deltaY[k], 0, nheight - 1);

                                            // With the defaults, a neighbour whose alpha differs
                                            // by 0.5 gets weight 0.005 + 0.05 = 0.055.
                                            float weight = m_regularization + m_omega * Math.Abs(alpha - *(byte*)input_alpha_resized[iNeighbour, jNeighbour] / 255.0f);

                                            alpha_xx += weight;
                                            alpha_yy += weight;

                                            AA[0, 0] += weight * ((float*)input_fgd_resized[iNeighbour, jNeighbour])[0];
                                            AA[1, 0] += weight * ((float*)input_bgd_resized[iNeighbour, jNeighbour])[0];

                                            AA[0, 1] += weight * ((float*)input_fgd_resized[iNeighbour, jNeighbour])[1];
                                            AA[1, 1] += weight * ((float*)input_bgd_resized[iNeighbour, jNeighbour])[1];

                                            AA[0, 2] += weight * ((float*)input_fgd_resized[iNeighbour, jNeighbour])[2];
                                            AA[1, 2] += weight * ((float*)input_bgd_resized[iNeighbour, jNeighbour])[2];
                                        }

                                        // Explicit inverse of the symmetric matrix. At alpha = 0
                                        // it yields F = (sum of w*F_n)/S, the neighbours' weighted
                                        // mean foreground, and B = (I + sum of w*B_n)/(1 + S).
                                        float determinant = alpha_xx * alpha_yy - alpha_xy * alpha_xy;
                                        float id = 1.0f / determinant;
                                        float axx = id * alpha_yy;
                                        float axy = id * -alpha_xy;
                                        float ayy = id * alpha_xx;
                                        // axy = ayx

                                        for (int k = 0; k < numChannel; k++)
                                        {
                                            ptrFgdRow[k] = (axx * AA[0, k] + axy * AA[1, k]).Saturate();
                                            ptrBgdRow[k] = (axy * AA[0, k] + ayy * AA[1, k]).Saturate();
                                        }

                                        ptrAlphaRow += 1;

                                        ptrImageRow += numChannel;
                                        // Three floats per pixel, unlike the four-channel buffers
                                        // of the static methods.
                                        ptrFgdRow += numChannel;
                                        ptrBgdRow += numChannel;
                                    }
                                }
                            }
                        }

                        // The resized image and matte serve only this level.
                        input_image_resized.Dispose();
                        input_alpha_resized.Dispose();

                        // At full size the foreground is scaled from the 0 to 1 float range to
                        // bytes 0 to 255 and written straight into the caller's buffer at its
                        // stride. The break then ends the level loop, and the using blocks release
                        // the inputs.
                        if (ns == nScales)
                        {
                            input_fgd.Dispose();
                            input_bgd.Dispose();
                            input_bgd_resized.Dispose();

                            IPP.Scale_32f8u_C3R(input_fgd_resized, input_fgd_resized.Stride, buffer, stride, input_fgd_resized.Bounds, 0, 1);

                            input_fgd_resized.Dispose();

                            break;
                        }

                        // The previous level's estimates are released before the refined ones
                        // replace them, so only two levels' estimate buffers exist at once.
                        input_fgd.Dispose();
                        input_bgd.Dispose();
                        input_fgd = input_fgd_resized;
                        input_bgd = input_bgd_resized;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same estimation for sourceRect and writes both layers as three bytes per pixel
        /// in RGB order. The foreground goes to pFgd at fgdStride and the background to pBgd at
        /// bgdStride; each buffer receives rows the size of the cropped image.
        /// </summary>
        public unsafe void CopyPixels(Int32Rect sourceRect, IntPtr pFgd, int fgdStride, IntPtr pBgd, int bgdStride)
        {
            IppImage input_image;
            using (input_image = IppImage.Create(Source, sourceRect, new Int32Thickness(), IppFormat.ippFormat_8u_C3, IppChannelOrder.ippChannelOrderRGB))
            {
                IppImage input_alpha;
                using (input_alpha = IppImage.Create(m_Alpha, sourceRect, new Int32Thickness(), IppFormat.ippFormat_8u_C1, IppChannelOrder.ippChannelOrderUnknown))
                {
                    int nHeight = input_image.Height;
                    int nWidth = input_image.Width;

                    IppImage input_fgd = new IppImage(1, 1, IppFormat.ippFormat_32f_C3);
                    IppImage input_bgd = new IppImage(1, 1, IppFormat.ippFormat_32f_C3);

                    int nScales = (int)Math.Ceiling(Math.Log(Math.Max(nWidth, nHeight), 2.0));

                    for (int ns = 0; ns <= nScales; ns++)
                    {
                        int nwidth = (int)Math.Round(Math.Pow(nWidth, (double)ns / (double)nScales));
                        int nheight = (int)Math.Round(Math.Pow(nHeight, (double)ns / (double)nScales));

                        IppImage input_image_resized = IppImage.ResizeSuper(input_image, new Int32Size(nwidth, nheight));
                        IppImage input_alpha_resized = IppImage.ResizeSuper(input_alpha, new Int32Size(nwidth, nheight));

                        IppImage input_fgd_resized = IppImage.ResizeNearest(input_fgd, new Int32Size(nwidth, nheight));
                        IppImage input_bgd_resized = IppImage.ResizeNearest(input_bgd, new Int32Size(nwidth, nheight));

                        int numChannel = 3;

                        int niter;
                        // Sweep count per level follows the same m_small_size rule as
                        // CopyPixelsCore.
                        if (nwidth > m_small_size || nheight > m_small_size)
                        {
                            niter = m_n_big_iterations;
                        }
                        else
                        {
                            niter = m_n_small_iterations;
                        }

                        float[,] AA = new float[2, numChannel];
                        int[] deltaX = new int[4] { -1, 1, 0, 0 };
                        int[] deltaY = new int[4] { 0, 0, -1, 1 };

                        for (int iteration = 0; iteration < niter; iteration++)
                        {
                            for (int j = 0; j < nheight; j++)
                            {
                                unsafe
                                {
                                    byte* ptrImageRow = (byte*)input_image_resized[j];
                                    byte* ptrAlphaRow = (byte*)input_alpha_resized[j];
                                    float* ptrFgdRow = (float*)input_fgd_resized[j];
                                    float* ptrBgdRow = (float*)input_bgd_resized[j];

                                    // For each columns
                                    for (int i = 0; i < nwidth; ++i)
                                    {
                                        float alpha = ptrAlphaRow[0] / 255.0f;
                                        float alpha_m = 1.0f - alpha;

                                        float alpha_xx = alpha * alpha;
                                        float alpha_xy = alpha * alpha_m;
                                        float alpha_yy = alpha_m * alpha_m;

                                        AA[0, 0] = alpha * ptrImageRow[0] / 255.0f;
                                        AA[1, 0] = alpha_m * ptrImageRow[0] / 255.0f;

                                        AA[0, 1] = alpha * ptrImageRow[1] / 255.0f;
                                        AA[1, 1] = alpha_m * ptrImageRow[1] / 255.0f;

                                        AA[0, 2] = alpha * ptrImageRow[2] / 255.0f;
                                        AA[1, 2] = alpha_m * ptrImageRow[2] / 255.0f;

                                        for (int k = 0; k < 4; k++)
                                        {
                                            int iNeighbour = IntHelper.Clamp(i + deltaX[k], 0, nwidth - 1);
                                            int jNeighbour = IntHelper.Clamp(j + deltaY[k], 0, nheight - 1);

                                            float weight = m_regularization + m_omega * Math.Abs(alpha - *(byte*)input_alpha_resized[iNeighbour, jNeighbour] / 255.0f);

                                            alpha_xx += weight;
                                            alpha_yy += weight;

                                            AA[0, 0] += weight * ((float*)input_fgd_resized[iNeighbour, jNeighbour])[0];
                                            AA[1, 0] += weight * ((float*)input_bgd_resized[iNeighbour, jNeighbour])[0];

                                            AA[0, 1] += weight * ((float*)input_fgd_resized[iNeighbour, jNeighbour])[1];
                                            AA[1, 1] += weight * ((float*)input_bgd_resized[iNeighbour, jNeighbour])[1];

                                            AA[0, 2] += weight * ((float*)input_fgd_resized[iNeighbour, jNeighbour])[2];
                                            AA[1, 2] += weight * ((float*)input_bgd_resized[iNeighbour, jNeighbour])[2];
                                        }

                                        float determinant = alpha_xx * alpha_yy - alpha_xy * alpha_xy;
                                        float id = 1.0f / determinant;
                                        float axx = id * alpha_yy;
                                        float axy = id * -alpha_xy;
                                        float ayy = id * alpha_xx;
                                        // axy = ayx

                                        for (int k = 0; k < numChannel; k++)
                                        {
                                            // As in CopyPixelsCore, the in-place write is seen by
                                            // the next pixel and the next row within this sweep.
                                            ptrFgdRow[k] = (axx * AA[0, k] + axy * AA[1, k]).Saturate();
                                            ptrBgdRow[k] = (axy * AA[0, k] + ayy * AA[1, k]).Saturate();
                                        }

                                        ptrAlphaRow += 1;

                                        ptrImageRow += numChannel;
                                        ptrFgdRow += numChannel;
                                        ptrBgdRow += numChannel;
                                    }
                                }
                            }
                        }

                        input_image_resized.Dispose();
                        input_alpha_resized.Dispose();

                        // Both layers get the same 0 to 255 scaling, the foreground first, and
                        // each float buffer is released right after it is written out.
                        if (ns == nScales)
                        {
                            input_fgd.Dispose();
                            input_bgd.Dispose();

                            IPP.Scale_32f8u_C3R(input_fgd_resized, input_fgd_resized.Stride, pFgd, fgdStride, input_fgd_resized.Bounds, 0, 1);
                            input_fgd_resized.Dispose();

                            IPP.Scale_32f8u_C3R(input_bgd_resized, input_bgd_resized.Stride, pBgd, bgdStride, input_bgd_resized.Bounds, 0, 1);
                            input_bgd_resized.Dispose();

                            break;
                        }

                        // Same hand-over as in CopyPixelsCore: the previous level's buffers go,
                        // and the refined ones seed the next level.
                        input_fgd.Dispose();
                        input_bgd.Dispose();
                        input_fgd = input_fgd_resized;
                        input_bgd = input_bgd_resized;
                    }
                }
            }
        }
    }
}
