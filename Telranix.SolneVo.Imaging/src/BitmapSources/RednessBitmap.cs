/*
 * Turns the requested region of the source into a float RGBA redness map. CopyPixelsCore converts
 * the region to three floats per pixel and picks one of five routines by Algo. Every routine
 * writes the same metric into R, G and B with alpha 1, except where noted. The PR routines record
 * the largest metric seen in OutputDmax or OutputLmax for that region only. The threshold routine
 * instead normalizes by InputDmax and InputLmax supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class RednessBitmap : ChainedBitmap
    {
        public RedEyeAlgo Algo { get; set; }

        public RednessBitmap(BitmapSource source, double threshold = 0) : base(source)
        {
            // Starting at 1.0 means the threshold routine divides by 1 until real maxima are set,
            // leaving the metrics unscaled.
            _inputDmax = 1.0;
            _inputLmax = 1.0;
            _threshold = (float)threshold;
        }

        /// <summary>
        /// Always four 32-bit floats per pixel, matching the four writes per pixel in every
        /// routine. The caller's buffer and stride must allow 16 bytes per pixel.
        /// </summary>
        public override PixelFormat Format
        {
            get { return PixelFormats.Rgba128Float; }
        }

        /// <summary>
        /// Used only as divisors by the threshold routine. A value of 0 makes the float reciprocal
        /// infinite.
        /// </summary>
        public double InputDmax
        {
            get { return _inputDmax; }
            set { _inputDmax = value; }
        }

        public double InputLmax
        {
            get { return _inputLmax; }
            set { _inputLmax = value; }
        }

        /// <summary>
        /// Written only by the PR1 and PR1xPR2 routines, and reflects the last region computed, not
        /// the whole image.
        /// </summary>
        public double OutputDmax
        {
            get { return _outputDmax; }
            set { _outputDmax = value; }
        }

        /// <summary>
        /// Written only by the PR2 and PR1xPR2 routines, with the same last-region scope as
        /// OutputDmax.
        /// </summary>
        public double OutputLmax
        {
            get { return _outputLmax; }
            set { _outputLmax = value; }
        }

        /// <summary>
        /// Basic redness, red minus the mean of green and blue, clamped at zero. For (0.8, 0.2,
        /// 0.4) this gives 0.8 - 0.3 = 0.5. Any grey pixel gives 0.
        /// </summary>
        unsafe private void ComputeRednessMask(IntPtr srcBuffer, int srcStride, IntPtr destBuffer, int destStride, Int32Size size)
        {
            for (int y = 0; y < size.Height; y++)
            {
                // Each row start is recomputed from its own stride, so row padding in either
                // buffer is skipped.
                float* pakedData = (float*)IntPtr.Add(srcBuffer, y * srcStride);
                float* pakedDest = (float*)IntPtr.Add(destBuffer, y * destStride);
                for (int x = 0; x < size.Width; x++)
                {
                    float R = *(pakedData + 0);
                    float G = *(pakedData + 1);
                    float B = *(pakedData + 2);
                    float rednessmetric = Math.Max(0.0f, R - (G + B) * 0.5f);
                    
                    *pakedDest++ = rednessmetric;
                    *pakedDest++ = rednessmetric;
                    *pakedDest++ = rednessmetric;
                    *pakedDest++ = 1;
                    // The source holds three floats per pixel while the destination takes four.
                    // This is why the two pointers advance differently.
                    pakedData += 3;
                }
            }
        }

        /// <summary>
        /// Same metric as the basic routine but not clamped, so greenish or bluish pixels give
        /// negative values. The largest value is tracked as it goes.
        /// </summary>
        unsafe private void ComputeRednessMask_PR1(IntPtr srcBuffer, int srcStride, IntPtr destBuffer, int destStride, Int32Size size)
        {
            float inputDmax = float.MinValue;

            // Compute input Dmax...
            for (int y = 0; y < size.Height; y++)
            {
                float* pakedData = (float*)IntPtr.Add(srcBuffer, y * srcStride);
                float* pakedDest = (float*)IntPtr.Add(destBuffer, y * destStride);
                for (int x = 0; x < size.Width; x++)
                {
                    float R = *(pakedData + 0);
                    float G = *(pakedData + 1);
                    float B = *(pakedData + 2);
                    float rednessmetric = R - (G + B) * 0.5f;

                    inputDmax = Math.Max(inputDmax, rednessmetric);

                    *pakedDest++ = rednessmetric;
                    *pakedDest++ = rednessmetric;
                    *pakedDest++ = rednessmetric;
                    *pakedDest++ = 1;
                    pakedData += 3;
                }
            }

            // An empty region leaves the maximum at float.MinValue, and that is what gets stored.
            OutputDmax = inputDmax;
        }

        unsafe private void ComputeRednessMask_PR2(IntPtr srcBuffer, int srcStride, IntPtr destBuffer, int destStride, Int32Size size)
        {
            float inputLmax = float.MinValue;

            // Compute input Lmax...
            for (int y = 0; y < size.Height; y++)
            {
                float* pakedData = (float*)IntPtr.Add(srcBuffer, y * srcStride);
                float* pakedDest = (float*)IntPtr.Add(destBuffer, y * destStride);
                for (int x = 0; x < size.Width; x++)
                {
                    float R = *(pakedData + 0);
                    float G = *(pakedData + 1);
                    float B = *(pakedData + 2);
                    float rednessmetric = R - (G + B) * 0.5f;

                    // Luma from the standard Rec. 601 weights.
                    float luminancemetric = R * 0.299f + G * 0.587f + B * 0.114f;
                    // For (0.8, 0.2, 0.4), redness 0.5 and luma 0.4022 give 2 * 0.5 - 0.4022 =
                    // 0.5978.
                    rednessmetric = 2.0f * rednessmetric - luminancemetric;
                    inputLmax = Math.Max(inputLmax, rednessmetric);

                    *pakedDest++ = rednessmetric;
                    *pakedDest++ = rednessmetric;
                    *pakedDest++ = rednessmetric;
                    *pakedDest++ = 1;
                    pakedData += 3;
                }
            }

            OutputLmax = inputLmax;
        }

        /// <summary>
        /// Two passes over the same region. The first stores raw redness in R and B and the
        /// luma-weighted metric in G while finding both maxima. The second divides each by its own
        /// maximum, clamps at zero and multiplies. A pixel therefore scores above zero only when
        /// both metrics are positive.
        /// </summary>
        unsafe private void ComputeRednessMask_PR1xPR2(IntPtr srcBuffer, int srcStride, IntPtr destBuffer, int destStride, Int32Size size)
        {
            float inputDmax = float.MinValue;
            float inputLmax = float.MinValue;

            // First pass, compute input Dmax and Lmax...
            for (int y = 0; y < size.Height; y++)
            {
                float* pakedData = (float*)IntPtr.Add(srcBuffer, y * srcStride);
                float* pakedDest = (float*)IntPtr.Add(destBuffer, y * destStride);
                for (int x = 0; x < size.Width; x++)
                {
                    float R = *(pakedData + 0);
                    float G = *(pakedData + 1);
                    float B = *(pakedData + 2);
                    float rednessmetric = R - (G + B) * 0.5f;
                    inputDmax = Math.Max(inputDmax, rednessmetric);

                    float luminancemetric = R * 0.299f + G * 0.587f + B * 0.114f;
                    float newrednessmetric = 2.0f * rednessmetric - luminancemetric;
                    inputLmax = Math.Max(inputLmax, newrednessmetric);

                    *pakedDest++ = rednessmetric;
                    *pakedDest++ = newrednessmetric;
                    *pakedDest++ = rednessmetric;
                    *pakedDest++ = 1;
                    pakedData += 3;
                }
            }

            OutputDmax = inputDmax;
            OutputLmax = inputLmax;

            // Reciprocals are taken once so the second pass only multiplies. A maximum of zero
            // gives an infinite factor, and a negative one gives a negative factor.
            inputDmax = 1.0f / inputDmax;
            inputLmax = 1.0f / inputLmax;

            // Second pass, apply both
            for (int y = 0; y < size.Height; y++)
            {
                // The second pass reads back what the first wrote to the destination, in place,
                // using the same four-float layout.
                float* pakedData = (float*)IntPtr.Add(destBuffer, y * destStride);
                for (int x = 0; x < size.Width; x++)
                {
                    float R = Math.Max(0.0f, *(pakedData + 0) * inputDmax);
                    float A = Math.Max(0.0f, *(pakedData + 1) * inputLmax);

                    // Redness 0.25 with maximum 0.5 gives 0.5, and luma-weighted 0.3 with maximum
                    // 0.6 gives 0.5. The product written is 0.25.
                    float avg = R * A;

                    *pakedData++ = avg;
                    *pakedData++ = avg;
                    *pakedData++ = avg;
                    *pakedData++ = 1;
                }
            }
        }

        /// <summary>
        /// Same two-pass product as PR1xPR2, but normalized by the caller's InputDmax and InputLmax
        /// instead of per-region maxima. The same pixel therefore gives the same value whichever
        /// region is requested, and no Output property is updated.
        /// </summary>
        unsafe private void ComputeRednessMask_Threshold(IntPtr srcBuffer, int srcStride, IntPtr destBuffer, int destStride, Int32Size size)
        {
            float dividerD = 1.0f / (float)InputDmax;
            float dividerL = 1.0f / (float)InputLmax;

            for (int y = 0; y < size.Height; y++)
            {
                float* pakedData = (float*)IntPtr.Add(srcBuffer, y * srcStride);
                float* pakedDest = (float*)IntPtr.Add(destBuffer, y * destStride);
                for (int x = 0; x < size.Width; x++)
                {
                    float R = *(pakedData + 0);
                    float G = *(pakedData + 1);
                    float B = *(pakedData + 2);
                    float rednessmetricD = R - (G + B) * 0.5f;
                    float luminancemetric = R * 0.299f + G * 0.587f + B * 0.114f;
                    // Channel 1 takes the luma-weighted metric, and channels 0 and 2 the raw one,
                    // as in PR1xPR2.
                    float rednessmetricL = 2.0f * rednessmetricD - luminancemetric;

                    *pakedDest++ = rednessmetricD;
                    *pakedDest++ = rednessmetricL;
                    *pakedDest++ = rednessmetricD;
                    *pakedDest++ = 1;
                    
                    pakedData += 3;
                }
            }
            
            // This pass reads the raw redness (channel 0) and luma-weighted redness (channel 1) of
            // the first pass, normalizes both by the given maxima and multiplies them.
            for (int y = 0; y < size.Height; y++)
            {
                float* pakedDest = (float*)IntPtr.Add(destBuffer, y * destStride);
                for (int x = 0; x < size.Width; x++)
                {
                    float R = Math.Max(0.0f, *(pakedDest + 0) * dividerD);
                    float A = Math.Max(0.0f, *(pakedDest + 1) * dividerL);

                    // Values are not capped at 1. A pixel redder than the given maxima yields a
                    // product above 1.
                    float avg = R * A;

                    *pakedDest++ = avg;
                    *pakedDest++ = avg;
                    *pakedDest++ = avg;
                    *pakedDest++ = 1;
                }
            }
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // The routines write from the buffer's origin and cover exactly the region's width and
            // height.
            Int32Size size = new Int32Size(sourceRect.Width, sourceRect.Height);

            // Converts only the requested region, with no border, to three floats per pixel in RGB
            // order. This is the layout every routine reads with a step of three.
            IppImage srcImage = IppImage.Create(Source, sourceRect, default(Int32Thickness), IppFormat.ippFormat_32f_C3, IppChannelOrder.RGB, true, IppiBorderType.ippBorderDefault, null);

            // Redness gives the basic clamped mask; Threshold, and any value not listed, gives
            // the threshold routine.
            if (Algo == RedEyeAlgo.Redness)
                ComputeRednessMask(srcImage, srcImage.Stride, buffer, stride, size);
            else if (Algo == RedEyeAlgo.ReddishPR1)
                ComputeRednessMask_PR1(srcImage, srcImage.Stride, buffer, stride, size);
            else if (Algo == RedEyeAlgo.ReddishPR2)
                ComputeRednessMask_PR2(srcImage, srcImage.Stride, buffer, stride, size);
            else if (Algo == RedEyeAlgo.ReddishPR1xPR2)
                ComputeRednessMask_PR1xPR2(srcImage, srcImage.Stride, buffer, stride, size);
            else
                ComputeRednessMask_Threshold(srcImage, srcImage.Stride, buffer, stride, size);
        }

        private float _threshold;
        private double _inputDmax;
        private double _inputLmax;
        private double _outputDmax;
        private double _outputLmax;
    }
}
