/*
 * Applies a local Laplacian filter to the brightness of each requested tile of a chained source
 * bitmap. CopyPixelsCore reads the tile plus an m_radius pixel border from Source as float RGB,
 * converts it to YCbCr, and runs Algorithms.LocalLaplacianFilter on the single luma plane. It then
 * writes the filtered luma back, converts to RGB and copies only the unbordered area into the
 * caller's buffer. The curve helper maps a value around a pivot, and the pyramid helpers build and
 * collapse Gaussian and Laplacian pyramids of single-channel float images. All filter settings are
 * fixed at construction and shared by every tile request.
 */
using Telranix.SolneVo.Imaging.Memory;
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Linq;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Chained with sharpen filter bitmap source
    /// </summary>
    public class FastLocalLaplacianBitmap : ChainedBitmap
    {

        /// <summary>
        /// Stored as 2 to the power of minus shadows; CopyPixelsCore raises 2 to this value again
        /// to get the beta it passes to the filter.
        /// </summary>
        private float m_softlightIntensity;
        private float m_hardlightIntensity;
        /// <summary>
        /// Passed unchanged to LocalLaplacianFilter as the argument after sigma.
        /// </summary>
        private float m_clarity;
        /// <summary>
        /// Sigma and sample count are forwarded unchanged to LocalLaplacianFilter.
        /// </summary>
        private float m_sigma;
        private int m_samples;
        /// <summary>
        /// Pixels of source context read around each tile; the default 0 gives the filter no
        /// neighbouring pixels at tile edges.
        /// </summary>
        private int m_radius;

        /// <summary>
        /// Base constructor for changing source during bitmap life
        /// </summary>
        protected FastLocalLaplacianBitmap()
            : base()
        {
        }
        /// <summary>
        /// Constructor with specified source and sharpen parameters
        /// </summary>
        /// <param name="source">Source bitmap.</param>
        /// <param name="shadows">How strongly the contrast is increased within small gradients.</param>
        /// <param name="radius">Border around the tile in pixels.</param>
        public FastLocalLaplacianBitmap(BitmapSource source, double shadows, double highlights, double clarity, double sigma = 0.3, int samples = 10, int radius = 0)
            :base(source)
        {
            // Example: shadows 1 stores 0.5 and highlights 1 stores 2; a zero for either stores 1.
            m_softlightIntensity = (float)System.Math.Pow(2, -shadows);
            m_hardlightIntensity = (float)System.Math.Pow(2, highlights);
            m_clarity = (float)clarity;
            m_sigma = (float)sigma;
            m_samples = samples;
            m_radius = radius;
        }
        public float Clamp(float x, float min, float max)
        {
            return x < min ? min : (x > max ? max : x);
        }

        /// <summary>
        /// Remaps x around the pivot g: beyond 2*sigma above g the result is a line of slope
        /// shadows, beyond 2*sigma below g a line of slope highlights, and in between a quadratic
        /// blend that starts at g and meets each line at its end. Example: g 0.5, sigma 0.2,
        /// shadows 2, x 1.0 gives dif 0.5 and 0.5 + 0.2 + 2 * 0.3 = 1.3.
        /// </summary>
        public float curve_scalar(float x, float g, float sigma, float shadows, float highlights, float clarity)
        {
            float dif = x - g;
            float con;
            if (dif > 2 * sigma)
                con = g + sigma + shadows * (dif - sigma);
            else if (dif < (-2 * sigma))
                con = g - sigma + highlights * (dif + sigma);
            else if (dif > 0)
            {
                // l runs from 0 at the pivot to 1 at dif = 2*sigma, where the blend equals g +
                // sigma * (1 + shadows), the same value the linear branch gives there. Example: g
                // 0.5, sigma 0.2, shadows 2, x 0.7 gives l 0.5 and 0.5 + 0.1 + 0.15 = 0.75.
                float l = Clamp((dif) / (2 * sigma), 0, 1);
                float ls = l * l;
                float l1s = 1 - l;
                con = (float)(g + sigma * 2 * l1s * l + ls * (sigma + sigma * shadows));
            }
            else
            {
                float l = Clamp(-(dif) / (2 * sigma), 0, 1);
                float ls = l * l;
                float l1s = 1 - l;
                con = (float)(g - sigma * 2 * l1s * l + ls * (-sigma - sigma * highlights));
            }

            // Adds a detail boost proportional to dif and weighted by a Gaussian of variance sigma
            // squared over 3, so it acts near the pivot and fades away from it; with sigma 0.2 and
            // dif 0.5 the weight is about exp(-9.4).
            con += clarity * dif * (float)System.Math.Exp(-dif * dif / (2.0 * sigma * sigma / 3.0));
            return con;
        }

        /// <summary>
        /// Computes the same values as curve_scalar, branch for branch.
        /// </summary>
        public float curve_scalar2(float x, float g, float sigma, float shadows, float highlights, float clarity)
        {
            float dif = x - g;
            float con;
            if (dif > 2 * sigma)
                con = g + sigma + shadows * (dif - sigma);
            else if (dif < (-2 * sigma))
                con = g - sigma + highlights * (dif + sigma);
            else if (dif > 0)
            {
                float l = Clamp((dif) / (2 * sigma), 0, 1);
                float ls = l * l;
                float l1s = 1 - l;
                con = (float)(g + sigma * 2 * l1s * l + ls * (sigma + sigma * shadows));
            }
            else
            {
                float l = Clamp(-(dif) / (2 * sigma), 0, 1);
                float ls = l * l;
                float l1s = 1 - l;
                con = (float)(g - sigma * 2 * l1s * l + ls * (-sigma - sigma * highlights));
            }

            con += clarity * dif * (float)System.Math.Exp(-dif * dif / (2.0 * sigma * sigma / 3.0));
            return con;
        }



        private List<IppImage> create_pyramid(IppImage input)
        {
            float alpha = 2.0f;
            List<IppImage> pyramid = new List<IppImage>();
            IppImage copy =
                new IppImage((int)System.Math.Ceiling(input.Width / alpha),
                 (int)System.Math.Ceiling(input.Height / alpha), IppFormat.ippFormat_32f_C1);
            Int32Size outSize = new Int32Size((int)System.Math.Ceiling(input.Width / alpha), (int)System.Math.Ceiling(input.Height / alpha));
            return pyramid;
        }

        private List<IppImage> pyramid_down(IppImage input, float[] kernel)
        {
            // The caller's image is stored as level 0 itself, not copied, so disposing every list
            // entry also disposes the input.
            List<IppImage> pyramid = new List<IppImage>(); pyramid.Add(input);
            // Halves with rounding up until either side drops below 2. Example: 5x3 gives levels
            // 5x3, 3x2 and 2x1.
            while (input.Width >= 2 && input.Height >= 2)
            {
                IppImage copy = new IppImage((int)System.Math.Ceiling(input.Width * 0.5f), (int)System.Math.Ceiling(input.Height * 0.5f), IppFormat.ippFormat_32f_C1);
                IPP.PyramidLayerDown_32f_C1R(input, input.Size, input.Stride, copy, copy.Size, copy.Stride, kernel.Length, kernel);
                pyramid.Add(copy);
                input = copy;

            }

            return pyramid;
        }

        private List<IppImage> pyramid_laplace(List<IppImage> pyramid, float[] kernel)
        {
            List<IppImage> laplace = new List<IppImage>();
            // Produces one entry per pyramid level, so the result has the same count as the input
            // list.
            for (int i = 0; i < pyramid.Count; i++)
            {
                IppImage k0 = pyramid[i];
                // The coarsest level has no coarser neighbour and is kept as a copied residual,
                // which restore_image later starts from.
                if (i == pyramid.Count - 1)
                {
                    IppImage img = new IppImage(k0.Width, k0.Height, IppFormat.ippFormat_32f_C1);
                    IPP.Copy_32f_C1R(k0, k0.Stride, img, img.Stride, k0.Bounds);
                    laplace.Add(img);
                    continue;
                }

                IppImage k1 = pyramid[i + 1];
                IppImage interplate = new IppImage(k0.Width, k0.Height, IppFormat.ippFormat_32f_C1);
                // Upsamples the next coarser level to this level's size; the difference between
                // the two is the detail lost when going down.
                IPP.PyramidLayerUp_32f_C1R(k1, k1.Size, k1.Stride, interplate, interplate.Size, interplate.Stride, kernel.Length, kernel);

                IppImage output = new IppImage(k0.Width, k0.Height, IppFormat.ippFormat_32f_C1);
                IPP.Sub_32f_C1R(interplate, interplate.Stride, k0, k0.Stride, output, output.Stride, output.Bounds);
                // Only the temporary upsampled image is freed; the detail images in the list
                // belong to the caller.
                interplate.Dispose();
                
                laplace.Add(output);
            }
            return laplace;
        }

        private List<IppImage> restore_image(IppImage output, List<IppImage> laplace, float[] kernel)
        {
            List<IppImage> restored = new List<IppImage>();
            // Collapsing starts from the coarsest residual and walks toward level 0, upsampling
            // and adding each finer detail level in turn.
            IppImage inverted_image = Enumerable.Last<IppImage>(laplace);
            int count = laplace.Count;

            // With a single level the loop body never runs.
            while (--count > 0)
            {
                IppImage next_img = laplace[count - 1];
                IppImage upscaled = new IppImage(next_img.Width, next_img.Height, IppFormat.ippFormat_32f_C1);
                IPP.PyramidLayerUp_32f_C1R(inverted_image, inverted_image.Size, inverted_image.Stride, upscaled, upscaled.Size, upscaled.Stride, kernel.Length, kernel);
                // Intermediate sizes are summed in place into upscaled; once the upsampled size
                // equals output's size the sum is written into output instead.
                if (upscaled.Size != output.Size)
                    IPP.Add_32f_C1IR(next_img, next_img.Stride, upscaled, upscaled.Stride, upscaled.Bounds);
                else
                    IPP.Add_32f_C1R(next_img, next_img.Stride, upscaled, upscaled.Stride, output, output.Stride, output.Bounds);

                inverted_image = upscaled;
            }
            return restored;
        }




        /// <summary>
        /// Copy pixels from the shaprening bitmap source
        /// </summary>
        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {

            // Reads the tile at sourceRect with m_radius pixels of border from Source as 3-channel
            // float RGB.
            IppImage image = IppImage.Create(Source, sourceRect, m_radius, IppFormat.ippFormat_32f_C3, IppChannelOrder.RGB);

            // The luma plane is sized to hold the tile plus its border, so the filter sees the
            // same context pixels as the colour image.
            IppImage bitmap = new IppImage(image.Width + image.BorderInMem.Width, image.Height + image.BorderInMem.Height, IppFormat.ippFormat_32f_C1);


            Int32Rect imageRect = sourceRect.OffsetTo(0, 0);
            Int32Rect fullRect = imageRect.Inflate(image.BorderInMem);
            // Converted over fullRect, which includes the border, so the luma of the context
            // pixels is available to the filter.
            IPP.ColorTwist_32f_C3IR(image, image.Stride, fullRect, dng_matrices.RGBToYCbCr_Normalized.ToIpp32f_3x4());
            // Copies the first channel, the luma after the conversion, into bitmap at the border
            // offset so both images share coordinates.
            IPP.Copy_32f_C3C1R(image, image.Stride, bitmap.GetBuffer(image.BorderInMem.Left, image.BorderInMem.Top), bitmap.Stride, fullRect);
            
            // Example: shadows 1 gives m_softlightIntensity 0.5 and beta 2 to the power 0.5, about
            // 1.41.
            float beta = (float)System.Math.Pow(2, m_softlightIntensity);
            

            // The filter returns a new image; it is copied back over bitmap and then disposed.
            IppImage result = Algorithms.LocalLaplacianFilter(bitmap, m_sigma, m_clarity, beta, ColorRemapping.Rgb, Domain.Lin, m_samples);
            
            IPP.Copy_32f_C1R(result, result.Stride, bitmap, bitmap.Stride, bitmap.Bounds);


            // Only imageRect is written back, leaving the border out of the output; the chroma
            // channels of image are kept from the conversion.
            IPP.Copy_32f_C1C3R(bitmap.GetBuffer(image.BorderInMem.Left, image.BorderInMem.Top), bitmap.Stride, image, image.Stride, imageRect);
            IPP.ColorTwist_32f_C3IR(image, image.Stride, imageRect, dng_matrices.YCbCrToRGB_Normalized.ToIpp32f_3x4());
            // Converted back to RGB and copied into the caller's buffer with the caller's stride,
            // covering sourceRect's width and height.
            IPP.Copy_32f_C3AC4R(image, image.Stride, buffer, stride, imageRect);
            result.Dispose();
            bitmap.Dispose();
            image.Dispose();


        }


    }
}
