/*
 * Sharpens each requested tile of a chained source bitmap by working on luminance only.
 * CopyPixelsCore reads the tile with a border of ceil(radius) pixels as float RGB, converts it to
 * YCbCr and copies the luma plane into a single-channel image with the same border. It then hands
 * that plane to one in-place filter chosen by the SharpenMethod given at construction: a Gaussian
 * unsharp mask, a pivoted tone curve, or a local Laplacian filter. The processed luma is written
 * back over the unbordered area, converted to RGB and copied into the caller's buffer. The pyramid
 * helpers build and collapse Laplacian pyramids of single-channel float images.
 */
using Telranix.SolneVo.Imaging.Memory;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Chained with sharpen filter bitmap source
    /// </summary>
    public class  SharpenedBitmapV3 : ChainedBitmap
    {
        /// <summary>
        /// Holds the radius argument; it sets the tile border in CopyPixelsCore and the Gaussian
        /// mask size and width in both unsharp methods.
        /// </summary>
        private float m_sigma;
        /// <summary>
        /// Meaning depends on the method: gain on detail for UnsharpMask, slope of the curve above
        /// its top bend for UnsharpMask2, and the exponent of 2 for LocalLaplacian.
        /// </summary>
        private float m_amount;
        private SharpenMethod m_method;

        /// <summary>
        /// Base constructor for changing source during bitmap life
        /// </summary>
        protected SharpenedBitmapV3()
            : base()
        {
        }

        /// <summary>
        /// Constructor with specified source and sharpen parameters
        /// </summary>
        /// <param name="source">Source bitmap.</param>
        /// <param name="radius">Radius (sigma) of gaussian blur. Valid range: 0..40</param>
        /// <param name="amount">Sharpen amount. </param>
        /// <param name="method">The sharpening method.</param>
        public SharpenedBitmapV3(BitmapSource source, double radius, double amount, SharpenMethod method)
            : base(source)
        {
           m_sigma = (float)radius; 
           m_amount = (float)amount;
           m_method = method;
        }


     

        /// <summary>
        /// Clamps the value to the given range
        /// </summary>
        public float Clamp(float x, float min, float max)
        {
            return x < min ? min : (x > max ? max : x);
        }
	
        /// <summary>
        /// Remaps x around the pivot g: beyond 2*sigma above g a line of slope shadows, beyond
        /// 2*sigma below g a line of slope highlights, and in between a quadratic blend from g that
        /// meets each line where it starts. A Gaussian-weighted clarity term is added near the
        /// pivot.
        /// </summary>
        public float curve_scalar(float x, float g, float sigma, float shadows, float highlights, float clarity)
        {
            float dif = x - g;
            float con;
            if (dif > 2 * sigma)
                con = g + sigma + shadows * (dif-sigma);
            else if (dif < (-2 * sigma))
                con = g - sigma + highlights * (dif+sigma);
            else if (dif > 0)
            {
                // l is 0 at the pivot and 1 at dif = 2*sigma, where the blend reaches g + sigma *
                // (1 + shadows), matching the linear branch there.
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

        /// <summary>
        /// Sharpen with unsharp masking
        /// </summary>
        private unsafe void UnsharpMask(IppImage bitmap)
        {
            // Odd mask width covering ceil(sigma) pixels on each side; sigma 1.5 gives 5.
            int  mask_size = 1 + 2 * (int)System.Math.Ceiling(m_sigma);
            // Blur width handed to the Gaussian filter; sigma 1.5 gives (1 + 3) / 5 = 0.8.
            float coef1 = (1 + 2 * m_sigma) / 5.0f;

            IppImage outImage = new IppImage(bitmap.Width, bitmap.Height, bitmap.Format, bitmap.BorderInMem, true);
            // Blurs over the bordered bounds, so pixels read from the tile's border feed the
            // edges; replicated edge pixels stand in beyond the allocated memory.
            IPP.FilterGaussianBorder_32f_C1R(bitmap, bitmap.Stride, outImage, outImage.Stride, bitmap.BoundsWithBorder, coef1, mask_size, IppiBorderType.ippBorderRepl, 0.0f);

            // Each pixel becomes blur + (pixel - blur) * (1 + amount). Example: amount 0.5, pixel
            // 0.6, blur 0.5 gives 0.65; amount 0 leaves the pixel unchanged.
            float coefA = 1.0f + m_amount;
            for (int y = 0; y < bitmap.Height; y++)
            {
                // Rows are rewritten in place and only the inner Width columns are touched.
                float* src = (float*)bitmap.FastGetBuffer(y);
                float* dst = (float*)outImage.FastGetBuffer(y);
                for (int x = 0; x < bitmap.Width; x++)
                {
                    *src = *dst + (*src - *dst) * coefA;
                    src++;
                    dst++;
                }
            }
            // Only the blurred copy is freed; the sharpened luma remains in bitmap for the caller.
            outImage.Dispose();
        }

        /// <summary>
        /// Sharpen with curved sigmoidal masking providing the function of both sharpen and clarity
        /// </summary>
        private unsafe void UnsharpMask2(IppImage bitmap)
        {
            int mask_size = 1 + 2 * (int)System.Math.Ceiling(m_sigma);
            float coef1 = (1 + 2 * m_sigma) / 5.0f;

            IppImage outImage = new IppImage(bitmap.Width, bitmap.Height, bitmap.Format, bitmap.BorderInMem, true);
            IPP.FilterGaussianBorder_32f_C1R(bitmap, bitmap.Stride, outImage, outImage.Stride, bitmap.BoundsWithBorder, coef1, mask_size, IppiBorderType.ippBorderRepl, 0.0f);

            // The curve uses pivot 0.5 and sigma 0.2, slope m_amount above 0.9, slope 1 below 0.1
            // and no clarity term. Example: amount 2 maps 1.0 to 0.5 + 0.2 + 2 * 0.3 = 1.3 and 0.0
            // to 0.0.
            float clarity = m_amount; 
            for (int y = 0; y < bitmap.Height; y++)
            {
                float* src = (float*)bitmap.FastGetBuffer(y);
                float* dst = (float*)outImage.FastGetBuffer(y);
                for (int x = 0; x < bitmap.Width; x++)
                {
                    *src = curve_scalar(*src, 0.5f, 0.2f, clarity, 1, 0);
                    src++;
                    dst++;
                }
            }
            outImage.Dispose();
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
        
        /// <summary>
        /// The caller's image is kept as level 0 rather than copied, then halved with rounding up
        /// until either side falls below 2.
        /// </summary>
        private List<IppImage> pyramid_down(IppImage input, float[] kernel) 
        { 
            List<IppImage> pyramid = new List<IppImage>(); pyramid.Add(input); 
            // Example: a 5x3 input yields levels 5x3, 3x2 and 2x1.
            while (input.Width >= 2 && input.Height >= 2)
            { 
                IppImage copy = new IppImage((int)System.Math.Ceiling(input.Width * 0.5f), (int)System.Math.Ceiling(input.Height * 0.5f), IppFormat.ippFormat_32f_C1);
                IPP.PyramidLayerDown_32f_C1R(input, input.Size, input.Stride, copy, copy.Size, copy.Stride, kernel.Length, kernel);
                pyramid.Add(copy);
                input = copy;
                
            }

            return pyramid;
        }

        /// <summary>
        /// Returns one image per pyramid level: each level minus the upsampled next coarser level,
        /// and the coarsest level copied as is.
        /// </summary>
        private List<IppImage> pyramid_laplace(List<IppImage> pyramid, float[] kernel)
        {
            List<IppImage> laplace = new List<IppImage>();
            for (int i = 0; i < pyramid.Count; i++)
            {
                IppImage k0 = pyramid[i];
                if (i == pyramid.Count - 1)
                {
                    IppImage img = new IppImage(k0.Width, k0.Height, IppFormat.ippFormat_32f_C1);
                    IPP.Copy_32f_C1R(k0, k0.Stride, img, img.Stride, k0.Bounds);
                    laplace.Add(img);
                    continue;
                }

                IppImage k1 = pyramid[i + 1];
                IppImage interplate = new IppImage(k0.Width, k0.Height, IppFormat.ippFormat_32f_C1);
                // The coarser level is upsampled to exactly this level's size so the two can be
                // subtracted pixel by pixel.
                IPP.PyramidLayerUp_32f_C1R(k1, k1.Size, k1.Stride, interplate, interplate.Size, interplate.Stride, kernel.Length, kernel);

                IppImage output = new IppImage(k0.Width, k0.Height, IppFormat.ippFormat_32f_C1);
                        IPP.Sub_32f_C1R(interplate, interplate.Stride, k0, k0.Stride, output, output.Stride, output.Bounds);

                // Only the temporary upsampled image is freed; the returned images belong to the
                // caller.
                interplate.Dispose();
                laplace.Add(output);
            }
            return laplace;
        }

        /// <summary>
        /// Starts from the coarsest residual and, moving toward level 0, upsamples the running
        /// image and adds the next finer detail level.
        /// </summary>
        private void restore_image(IppImage output, List<IppImage> laplace, float[] kernel)
        {
            IppImage inverted_image = System.Linq.Enumerable.Last<IppImage>(laplace);
            int count = laplace.Count;
            
            // A list with one entry runs no iterations.
            while (--count > 0)
            {
                IppImage next_img = laplace[count - 1];
                IppImage upscaled = new IppImage(next_img.Width, next_img.Height, IppFormat.ippFormat_32f_C1);
                IPP.PyramidLayerUp_32f_C1R(inverted_image, inverted_image.Size, inverted_image.Stride, upscaled, upscaled.Size, upscaled.Stride, kernel.Length, kernel);
                // Intermediate levels are summed in place; when the upsampled size equals output's
                // size, the final sum is written into output.
                if (upscaled.Size != output.Size)
                    IPP.Add_32f_C1IR(next_img, next_img.Stride, upscaled, upscaled.Stride, upscaled.Bounds);
                else
                    IPP.Add_32f_C1R(next_img, next_img.Stride, upscaled, upscaled.Stride, output, output.Stride, output.Bounds);
                
                inverted_image = upscaled;
            }
        }



        private void LocalLaplacian(IppImage bitmap, float sigma = 0.3f, int samples = 11)
        {
            // Example: amount 1 gives 2, amount 0 gives 1.
            float alpha = (float)System.Math.Pow(2, m_amount);

            // Runs with the fixed defaults sigma 0.3 and 11 samples, this method's own parameter
            // defaults, and 1.0 as the argument after alpha.
            IppImage result = Algorithms.LocalLaplacianFilter(bitmap, sigma, alpha, 1.0f, ColorRemapping.Rgb, Domain.Lin, samples);
            
            // The filter returns a new image, so its content is copied back over bitmap's bounds
            // before it is disposed.
            IPP.Copy_32f_C1R(result, result.Stride, bitmap, bitmap.Stride, bitmap.Bounds);
            result.Dispose();
        }

        /// <summary>
        /// Copy pixels from the shaprening bitmap source
        /// </summary>
        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {

            // Border grows with the blur radius; radius 1.5 reads 2 extra pixels on each side of
            // sourceRect.
            int border = (int)System.Math.Ceiling(m_sigma);
            IppImage tile = IppImage.Create(Source, sourceRect, border, IppFormat.ippFormat_32f_C3, IppChannelOrder.RGB);
            // The luma plane is allocated with the tile's size and border so both images share the
            // same coordinates.
            IppImage bitmap = new IppImage(tile.Width, tile.Height, IppFormat.ippFormat_32f_C1, tile.BorderInMem, true);


            Int32Rect imageRect = sourceRect.OffsetTo(0, 0);
            Int32Rect fullRect = imageRect.Inflate(tile.BorderInMem);
            // Converted over fullRect, which includes the border, so the filters can read real
            // neighbouring luma at tile edges.
            IPP.ColorTwist_32f_C3IR(tile, tile.Stride, fullRect, dng_matrices.RGBToYCbCr_Normalized.ToIpp32f_3x4());
            // Copies the first channel, the luma after the conversion, into the single-channel
            // plane.
            IPP.Copy_32f_C3C1R(tile, tile.Stride, bitmap, bitmap.Stride, fullRect);


            //Dependent of method
            switch (m_method)
            {
                // A SharpenMethod value that matches no case leaves the luma unchanged, so the
                // tile passes through the colour round trip only.
                case SharpenMethod.UnsharpMask:
                    UnsharpMask(bitmap);
                    break;
                case SharpenMethod.UnsharpMask2:
                    UnsharpMask2(bitmap);
                    break;
                case SharpenMethod.FastLLF:
                    LocalLaplacian(bitmap);
                    break;
            }


            // Only imageRect is written back, so the border never reaches the output and the
            // chroma channels keep their converted values.
            IPP.Copy_32f_C1C3R(bitmap, bitmap.Stride, tile, tile.Stride, imageRect);
            IPP.ColorTwist_32f_C3IR(tile, tile.Stride, imageRect, dng_matrices.YCbCrToRGB_Normalized.ToIpp32f_3x4());
            // Converts back to RGB and writes into the caller's buffer with the caller's stride,
            // covering sourceRect's width and height.
            IPP.Copy_32f_C3AC4R(tile, tile.Stride, buffer, stride, imageRect);
            bitmap.Dispose();
            tile.Dispose();


        }


    }

}
