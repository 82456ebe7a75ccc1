/*
 * Estimates the foreground and background colours behind an 8-bit three-channel image and its
 * 8-bit alpha matte, working from coarse to fine. Each method builds a pyramid of sizes from 1x1
 * up to full size and downsamples image and alpha to each size. It upsamples the previous level's
 * foreground and background estimates by nearest neighbour as the starting guess, then refines
 * them with a fixed number of per-pixel sweeps. ComputeCpp passes each sweep to an IPP level
 * routine and alternates two buffer pairs. Compute does the sweep in C# and double-buffers it,
 * while ComputeForBlur updates in place and returns both layers.
 */
using System;
using System.Windows;

namespace Telranix.SolneVo.Imaging
{
    public class FastMultiLevelForegroundEstimation
    {
        /// <summary>
        /// Returns the estimated foreground as a new 8u C3 image the size of input_image. At every
        /// level, image and alpha are turned into float images, and the estimates live in
        /// four-float-per-pixel buffers that go to the IPP level routine with omega and
        /// regularization.
        /// </summary>
        public static IppImage ComputeCpp(IppImage input_image,
            IppImage input_alpha,
            ForegroundEstimationFlags flags = ForegroundEstimationFlags.None,
            float omega = 0.1f,
            float regularization = 0.005f,
            int n_small_iterations = 10,
            int n_big_iterations = 2,
            int small_size = 32)
        {
            int nHeight = input_image.Height;
            int nWidth = input_image.Width;

            IppImage input_fgd = new IppImage(1, 1, IppFormat.ippFormat_32f_C4);
            IppImage input_bgd = new IppImage(1, 1, IppFormat.ippFormat_32f_C4);
            float input_omega = omega;
            float input_regularization = regularization;
            int input_n_small_iterations = n_small_iterations;
            int input_n_big_iterations = n_big_iterations;
            int input_small_size = small_size;

            // Number of doublings from 1 to the longer side, rounded up: 640x480 gives ceil(log2
            // 640) = ceil(9.32) = 10, so the loop below visits 11 levels, ns = 0 to 10.
            int nScales = (int)Math.Ceiling(Math.Log(Math.Max(nWidth, nHeight), 2.0));

            for (int ns = 0; ns <= nScales; ns++)
            {
                // Size grows geometrically as W^(ns/nScales): ns = 0 gives 1x1 and ns = nScales
                // the full size, while 640x480 at ns = 5 gives round(25.3) x round(21.9) = 25x22.
                // Each side is scaled on its own, so the aspect ratio holds only approximately.
                int nwidth = (int)Math.Round(Math.Pow(nWidth, (double)ns / (double)nScales));
                int nheight = (int)Math.Round(Math.Pow(nHeight, (double)ns / (double)nScales));

                IppImage input_image_resized = IppImage.ResizeSuper(input_image, new Int32Size(nwidth, nheight));
                IppImage input_alpha_resized = IppImage.ResizeSuper(input_alpha, new Int32Size(nwidth, nheight));

                IppImage image_32f = new IppImage(nwidth, nheight, IppFormat.ippFormat_32f_C4);
                IppImage alpha_32f = new IppImage(nwidth, nheight, IppFormat.ippFormat_32f_C1);
                // Scaling with the range 0 to 1 maps byte 0 to 0.0 and 255 to 1.0; the resized
                // byte images are no longer needed afterwards.
                IPP.Scale_8u32f_C3AC4R(input_image_resized, input_image_resized.Stride,
                        image_32f, image_32f.Stride, image_32f.Bounds, 0.0f, 1.0f);
                input_image_resized.Dispose();

                IPP.Scale_8u32f_C1R(input_alpha_resized, input_alpha_resized.Stride,
                        alpha_32f, alpha_32f.Stride, alpha_32f.Bounds, 0.0f, 1.0f);
                input_alpha_resized.Dispose();

                // The previous level's estimates seed this level after nearest-neighbour
                // upsampling, and only the upsampled copies are used from here on.
                IppImage input_fgd_resized = IppImage.ResizeNearest(input_fgd, new Int32Size(nwidth, nheight));
                IppImage input_bgd_resized = IppImage.ResizeNearest(input_bgd, new Int32Size(nwidth, nheight));
                input_fgd.Dispose();
                input_bgd.Dispose();

                IppImage output_fgd = input_fgd_resized.Clone(false);
                IppImage output_bgd = input_bgd_resized.Clone(false);

                // With the defaults, a 25x22 level gets 10 sweeps and 640x480 gets 2.
                int niter = nwidth <= input_small_size && nheight <= input_small_size ? input_n_small_iterations : input_n_big_iterations;

                // Each pass of the loop below runs two sweeps, so the count is halved: 10 gives 5
                // passes, 2 gives 1, an odd 3 rounds down to 1 pass of two sweeps, and 1 gives no
                // sweep at all.
                niter /= 2;

                for (int i = 0; i < niter; i++)
                {
                    // The first call reads the input pair and fills the output pair, and the
                    // second swaps the roles. After every pass the newest estimates are therefore
                    // back in input_fgd_resized and input_bgd_resized, the buffers the rest of the
                    // method uses.
                    IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(
                        image_32f, image_32f.Stride,
                        alpha_32f, alpha_32f.Stride,
                        input_fgd_resized, input_fgd_resized.Stride,
                        input_bgd_resized, input_bgd_resized.Stride,
                        output_fgd, output_fgd.Stride,
                        output_bgd, output_bgd.Stride,
                        image_32f.Bounds,
                        input_omega,
                        input_regularization,
                        false
                    );
                    IPP.FastMultiLevelForegroundEstimationComputeLevel_32f_C4R(
                        image_32f, image_32f.Stride,
                        alpha_32f, alpha_32f.Stride,
                        output_fgd, output_fgd.Stride,
                        output_bgd, output_bgd.Stride,
                        input_fgd_resized, input_fgd_resized.Stride,
                        input_bgd_resized, input_bgd_resized.Stride,
                        image_32f.Bounds,
                        input_omega,
                        input_regularization,
                        false
                    );
                }

                output_fgd.Dispose();
                output_bgd.Dispose();

                // At full size only the foreground survives: it is converted to 8u C3 and
                // returned, and the background buffer is released.
                if (ns == nScales)
                {
                    input_bgd_resized.Dispose();

                    IppImage output_fgd_8u = IppImage.Convert(input_fgd_resized, IppFormat.ippFormat_8u_C3);
                    input_fgd_resized.Dispose();
                    return output_fgd_8u;
                }

                input_fgd = input_fgd_resized;
                input_bgd = input_bgd_resized;
            }

            // The last level returns from inside the loop, so this line is reached only when the
            // loop body never runs.
            return null;
        }


        /// <summary>
        /// Same pyramid as ComputeCpp with the per-pixel solve written in C#. The image is read as
        /// three bytes and the alpha as one byte per pixel, and both are divided by 255 at use.
        /// Results go to output_fgd and output_bgd and are copied back after each sweep, so every
        /// sweep reads only the previous sweep's values.
        /// </summary>
        public static unsafe IppImage Compute(IppImage input_image,
            IppImage input_alpha,
            ForegroundEstimationFlags flags = ForegroundEstimationFlags.None,
            float omega = 0.1f,
            float regularization = 0.005f,
            int n_small_iterations = 10,
            int n_big_iterations = 2,
            int small_size = 32)
        {
            // Only three colour channels are solved; the fourth float of each estimate pixel is
            // never read or written by the sweep.
            int numChannel = 3;

            int nHeight = input_image.Height;
            int nWidth = input_image.Width;

            IppImage input_fgd = new IppImage(1, 1, IppFormat.ippFormat_32f_C4);
            IppImage input_bgd = new IppImage(1, 1, IppFormat.ippFormat_32f_C4);
            float input_omega = omega;
            float input_regularization = regularization;
            int input_n_small_iterations = n_small_iterations;
            int input_n_big_iterations = n_big_iterations;
            int input_small_size = small_size;

            int nScales = (int)Math.Ceiling(Math.Log(Math.Max(nWidth, nHeight), 2.0));

            for (int ns = 0; ns <= nScales; ns++)
            {
                int nwidth = (int)Math.Round(Math.Pow(nWidth, (double)ns / (double)nScales));
                int nheight = (int)Math.Round(Math.Pow(nHeight, (double)ns / (double)nScales));

                IppImage input_image_resized = IppImage.ResizeSuper(input_image, new Int32Size(nwidth, nheight));
                IppImage input_alpha_resized = IppImage.ResizeSuper(input_alpha, new Int32Size(nwidth, nheight));

                IppImage input_fgd_resized = IppImage.ResizeNearest(input_fgd, new Int32Size(nwidth, nheight));
                IppImage input_bgd_resized = IppImage.ResizeNearest(input_bgd, new Int32Size(nwidth, nheight));

                IppImage output_fgd = input_fgd_resized.Clone(false);
                IppImage output_bgd = input_bgd_resized.Clone(false);

                // No halving here: each iteration is one full sweep.
                int niter;
                if (nwidth > input_small_size || nheight > input_small_size)
                {
                    niter = input_n_big_iterations;
                }
                else
                {
                    niter = input_n_small_iterations;
                }

                // AA is the right-hand side of the per-pixel 2x2 system: row 0 for the foreground,
                // row 1 for the background, one column per channel. deltaX and deltaY list the
                // left, right, upper and lower neighbours.
                float[,] AA = new float[2, numChannel];
                int[] deltaX = new int[4] { -1, 1, 0, 0 };
                int[] deltaY = new int[4] { 0, 0, -1, 1 };

                for (int iteration = 0; iteration < niter; iteration++)
                {
                    for (int j = 0; j < nheight; j++)
                    {
                        byte* ptrImageRow = (byte*)input_image_resized[j];
                        byte* ptrAlphaRow = (byte*)input_alpha_resized[j];
                        float* ptrFgdRow = (float*)input_fgd_resized[j];
                        float* ptrBgdRow = (float*)input_bgd_resized[j];
                        float* ptrPFgdRow = (float*)output_fgd[j];
                        float* ptrPBgdRow = (float*)output_bgd[j];

                        // For each columns
                        for (int i = 0; i < nwidth; ++i)
                        {
                            // For each channel, F and B minimise (alpha*F + (1-alpha)*B - I)^2
                            // plus, for each neighbour n, w_n*((F - F_n)^2 + (B - B_n)^2). The
                            // normal equations have the matrix [alpha^2 + S, alpha(1-alpha);
                            // alpha(1-alpha), (1-alpha)^2 + S], where S is the sum of the four
                            // weights added below.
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
                                // Clamping makes a border pixel its own neighbour: at i = 0 the
                                // left neighbour is column 0, its alpha difference is 0, and it
                                // adds its own previous estimate with weight regularization.
                                int iNeighbour = IntHelper.Clamp(i + deltaX[k], 0, nwidth - 1);
                                int jNeighbour = IntHelper.Clamp(j + deltaY[k], 0, nheight - 1);

                                // The weight grows with the alpha step to the neighbour. With the
                                // defaults, equal alphas give 0.005 and a step from 1.0 to 0.0
                                // gives 0.105. The neighbour values come from the input pair,
                                // which this sweep never writes.
                                float weight = input_regularization + input_omega * Math.Abs(alpha - *(byte*)input_alpha_resized[iNeighbour, jNeighbour] / 255.0f);

                                alpha_xx += weight;
                                alpha_yy += weight;

                                AA[0, 0] += weight * ((float*)input_fgd_resized[iNeighbour, jNeighbour])[0];
                                AA[1, 0] += weight * ((float*)input_bgd_resized[iNeighbour, jNeighbour])[0];

                                AA[0, 1] += weight * ((float*)input_fgd_resized[iNeighbour, jNeighbour])[1];
                                AA[1, 1] += weight * ((float*)input_bgd_resized[iNeighbour, jNeighbour])[1];

                                AA[0, 2] += weight * ((float*)input_fgd_resized[iNeighbour, jNeighbour])[2];
                                AA[1, 2] += weight * ((float*)input_bgd_resized[iNeighbour, jNeighbour])[2];
                            }

                            // Closed-form inverse of the symmetric matrix, whose determinant is
                            // S*(alpha^2 + (1-alpha)^2) + S^2 and so stays above zero for a
                            // positive regularization. At alpha = 1 this gives F = (I + sum of
                            // w*F_n)/(1 + S) and B = (sum of w*B_n)/S.
                            float determinant = alpha_xx * alpha_yy - alpha_xy * alpha_xy;
                            float id = 1.0f / determinant;
                            float axx = id * alpha_yy;
                            float axy = id * -alpha_xy;
                            float ayy = id * alpha_xx;
                            // axy = ayx

                            for (int k = 0; k < numChannel; k++)
                            {
                                ptrPFgdRow[k] = (axx * AA[0, k] + axy * AA[1, k]).Saturate();
                                ptrPBgdRow[k] = (axy * AA[0, k] + ayy * AA[1, k]).Saturate();
                            }

                            // Alpha has one byte per pixel and the image three values per pixel,
                            // while the estimates advance by four floats per pixel.
                            ptrAlphaRow += 1;

                            ptrImageRow += numChannel;
                            ptrFgdRow += 4;
                            ptrBgdRow += 4;
                            ptrPFgdRow += 4;
                            ptrPBgdRow += 4;
                        }
                    }

                    // The copy-back makes this sweep's result the input of the next sweep and of
                    // the next level.
                    IPP.Copy_32f_C4R(output_fgd, output_fgd.Stride, input_fgd_resized, input_fgd_resized.Stride, input_fgd_resized.Bounds);
                    IPP.Copy_32f_C4R(output_bgd, output_bgd.Stride, input_bgd_resized, input_bgd_resized.Stride, input_bgd_resized.Bounds);
                }

                output_fgd.Dispose();
                output_bgd.Dispose();

                // At full size the previous level's estimates and the background are released, and
                // the foreground is returned as a new 8u C3 image.
                if (ns == nScales)
                {
                    input_fgd.Dispose();
                    input_bgd.Dispose();
                    input_bgd_resized.Dispose();

                    return IppImage.Convert(input_fgd_resized, IppFormat.ippFormat_8u_C3);
                }

                input_fgd = input_fgd_resized;
                input_bgd = input_bgd_resized;
            }

            return null;
        }


        /// <summary>
        /// Same estimation as Compute, but it returns both layers as new 8u C3 images, foreground
        /// first. Results are written straight into input_fgd_resized and input_bgd_resized, so
        /// left and upper neighbours already hold this sweep's values when a pixel is solved. No
        /// scratch pair or copy-back is needed.
        /// </summary>
        public static unsafe Tuple<IppImage, IppImage> ComputeForBlur(IppImage input_image,
            IppImage input_alpha,
            ForegroundEstimationFlags flags = ForegroundEstimationFlags.None,
            float omega = 0.1f,
            float regularization = 0.005f,
            int n_small_iterations = 10,
            int n_big_iterations = 2,
            int small_size = 32)
        {
            int numChannel = 3;

            int nHeight = input_image.Height;
            int nWidth = input_image.Width;

            IppImage input_fgd = new IppImage(1, 1, IppFormat.ippFormat_32f_C4);
            IppImage input_bgd = new IppImage(1, 1, IppFormat.ippFormat_32f_C4);
            float input_omega = omega;
            float input_regularization = regularization;
            int input_n_small_iterations = n_small_iterations;
            int input_n_big_iterations = n_big_iterations;
            int input_small_size = small_size;

            int nScales = (int)Math.Ceiling(Math.Log(Math.Max(nWidth, nHeight), 2.0));

            for (int ns = 0; ns <= nScales; ns++)
            {
                int nwidth = (int)Math.Round(Math.Pow(nWidth, (double)ns / (double)nScales));
                int nheight = (int)Math.Round(Math.Pow(nHeight, (double)ns / (double)nScales));

                IppImage input_image_resized = IppImage.ResizeSuper(input_image, new Int32Size(nwidth, nheight));
                IppImage input_alpha_resized = IppImage.ResizeSuper(input_alpha, new Int32Size(nwidth, nheight));

                IppImage input_fgd_resized = IppImage.ResizeNearest(input_fgd, new Int32Size(nwidth, nheight));
                IppImage input_bgd_resized = IppImage.ResizeNearest(input_bgd, new Int32Size(nwidth, nheight));

                int niter;
                if (nwidth > input_small_size || nheight > input_small_size)
                {
                    niter = input_n_big_iterations;
                }
                else
                {
                    niter = input_n_small_iterations;
                }

                float[,] AA = new float[2, numChannel];
                int[] deltaX = new int[4] { -1, 1, 0, 0 };
                int[] deltaY = new int[4] { 0, 0, -1, 1 };

                for (int iteration = 0; iteration < niter; iteration++)
                {
                    for (int j = 0; j < nheight; j++)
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

                                float weight = input_regularization + input_omega * Math.Abs(alpha - *(byte*)input_alpha_resized[iNeighbour, jNeighbour] / 255.0f);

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
                                // In-place write: the next pixel's left-neighbour read and the
                                // next row's upper-neighbour read see this value within the same
                                // sweep.
                                ptrFgdRow[k] = (axx * AA[0, k] + axy * AA[1, k]).Saturate();
                                ptrBgdRow[k] = (axy * AA[0, k] + ayy * AA[1, k]).Saturate();
                            }

                            ptrAlphaRow += 1;

                            ptrImageRow += numChannel;
                            ptrFgdRow += 4;
                            ptrBgdRow += 4;
                        }
                    }
                }

                // Both float layers are converted to 8u C3 and released before the pair is
                // returned.
                if (ns == nScales)
                {
                    input_fgd.Dispose();
                    input_bgd.Dispose();

                    IppImage fgd = IppImage.Convert(input_fgd_resized, IppFormat.ippFormat_8u_C3);
                    input_fgd_resized.Dispose();
                    IppImage bgd = IppImage.Convert(input_bgd_resized, IppFormat.ippFormat_8u_C3);
                    input_bgd_resized.Dispose();

                    return new Tuple<IppImage, IppImage>(fgd, bgd);
                }

                input_fgd = input_fgd_resized;
                input_bgd = input_bgd_resized;
            }

            return null;
        }
    }
}
