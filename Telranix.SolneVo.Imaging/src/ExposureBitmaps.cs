/*
 * Three ChainedBitmap subclasses share one tone curve: a value goes through an input 3x3 matrix,
 * the rational fit in RrtAndOdtFit and an output 3x3 matrix, followed by dng_vector.Saturate in
 * the clamped variants. Of these classes, only ExposureMultiplierBitmap overrides pixel copying.
 * It reads the requested rectangle of Source as float RGB, linearizes it, scales every pixel by
 * the ratio of two caller-supplied gray images at the same position, re-applies gamma and writes
 * the result. The other two classes store their exposure argument as a linear factor.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static System.Math;

namespace Telranix.SolneVo.Imaging
{
    [SuppressMessage("Microsoft.Performance", "CA1020:AvoidNamespacesWithFewTypes")]
    public class ACESExposureBitmap : ChainedBitmap
    {
        /// <summary>
        /// Set to 2 raised to the exposure argument, so an exposure of 1 gives 2 and an exposure of
        /// -1 gives 0.5.
        /// </summary>
        private float _exposure;

        /// <summary>
        /// The constructor lists these values in the transposed order of the other two classes, so
        /// the same nine numbers form transposed matrices.
        /// </summary>
        private readonly dng_matrix_3by3 _inputMatrix;
        private readonly dng_matrix_3by3 _outputMatrix;

        /// <summary>
        /// Applies the rational tone curve fit.
        /// </summary>
        /// <param name="a">A value.</param>
        /// <returns>The operation result.</returns>
        private dng_vector RrtAndOdtFit(dng_vector a)
        {
            // Computes (a² + 0.0245786a − 9.0537e-05) / (0.983729a² + 0.432951a + 0.238081) per
            // component. At a = 0 this is about −0.00038, at a = 1 it is 1.0244881 / 1.654761 ≈
            // 0.619, and for large a it approaches 1 / 0.983729 ≈ 1.0165.
            dng_vector numerator = a * (a + 0.0245786) - 9.0537e-05;
            dng_vector denominator = a * (0.983729 * a + 0.432951) + 0.238081;
            return numerator / denominator;
        }

        /// <summary>
        /// Converts a value to the tone curve space, applies the curve and converts it back.
        /// </summary>
        /// <param name="a">A value.</param>
        /// <returns>The operation result.</returns>
        private dng_vector ToneMap(dng_vector a)
        {
            a = _inputMatrix * a;
            a = RrtAndOdtFit(a);

            a = _outputMatrix * a;
            
            // The output matrix has negative off-diagonal entries, so a component can come out
            // below zero before Saturate.
            return dng_vector.Saturate(a);
        }

        public ACESExposureBitmap(BitmapSource source, double exposure) : base(source)
        {
            _inputMatrix = new dng_matrix_3by3(
                 0.59719, 0.35458, 0.04823,
                 0.076, 0.90834, 0.01566,
                 0.0284, 0.13383, 0.83777);

            _outputMatrix = new dng_matrix_3by3(1.60475,
                                           -0.53108,
                                           -0.07367,
                                           -0.10208,
                                           1.10813,
                                           -0.00605,
                                           -0.00327,
                                           -0.07276,
                                           1.07602);

            _exposure = (float) Pow(2.0, exposure);
        }
    }

    [SuppressMessage("Microsoft.Performance", "CA1020:AvoidNamespacesWithFewTypes")]
    public class ExposureMultiplierBitmap : ChainedBitmap
    {
        /// <summary>
        /// The gray values of the source.
        /// </summary>
        private readonly IppImage _sourceGray;

        /// <summary>
        /// The gray values of the result.
        /// </summary>
        private readonly IppImage _finalGray;

        private readonly dng_matrix_3by3 _inputMatrix;
        private readonly dng_matrix_3by3 _outputMatrix;

        /// <summary>
        /// Applies the rational tone curve fit.
        /// </summary>
        /// <param name="a">A value.</param>
        /// <returns>The operation result.</returns>
        private dng_vector RrtAndOdtFit(dng_vector a)
        {
            dng_vector numerator = a * (a + 0.0245786) - 9.0537e-05;
            dng_vector denominator = a * (0.983729 * a + 0.432951) + 0.238081;
            return numerator / denominator;
        }

        /// <summary>
        /// Scales a value, converts it to the tone curve space, applies the curve and converts it back.
        /// </summary>
        /// <param name="a">A value.</param>
        /// <returns>The operation result.</returns>
        private dng_vector ToneMap(dng_vector a)
        {
            // The 5/3 pre-scale is the only step that differs from ACESExposureBitmap.ToneMap
            // besides the transposed matrices.
            a *= 1.6666666666666667;
            a = _inputMatrix * a;
            a = RrtAndOdtFit(a);
            a = _outputMatrix * a;
            return dng_vector.Saturate(a);
        }

        /// <summary>
        /// sourceGray and finalGray are indexed at absolute source coordinates in CopyPixelsCore,
        /// so both must cover every rectangle that may be requested.
        /// </summary>
        public ExposureMultiplierBitmap(BitmapSource source, IppImage sourceGray, IppImage finalGray) : base(source)
        {
            _inputMatrix = new dng_matrix_3by3(
                0.59719, 0.076, 0.0284,
                0.35458, 0.90834, 0.13383,
                0.04823, 0.01566, 0.83777);

            _outputMatrix = new dng_matrix_3by3(1.60475,
                                           -0.10208,
                                           -0.00327,
                                           -0.53108,
                                           1.10813,
                                           -0.07276,
                                           -0.07367,
                                           -0.00605,
                                           1.07602);

            _sourceGray = sourceGray;
            _finalGray = finalGray;
        }

        private float Lerp(float a, float b, float c)
        {
            return a * (1 - c) + b * c;
        }

        protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // The rectangle is read with no border into a three-channel float RGB image that is
            // converted in place and then copied out.
            using (IppImage image = IppImage.Create(Source, sourceRect, new Int32Thickness(), IppFormat.ipp32fC3, IppChannelOrder.RGB))
            {
                // linearize the pixel data
                IPP.GammaInv_32f_C3IR(image, image.Stride, image.Bounds, 0, 1);

                for (int y = 0; y < image.Height; y++)
                {
                    // The gray images are indexed at the position of the requested rectangle, so
                    // they must cover sourceRect.
                    float* pSourceLine = (float*)_sourceGray[sourceRect.Y + y] + sourceRect.X;
                    float* pFinalLine = (float*)_finalGray[sourceRect.Y + y] + sourceRect.X;
                    float* pRgbLine = (float*)image[y];

                    for (int x = 0; x < image.Width; x++)
                    {
                        // Ai * k = Ao

                        float Li = pSourceLine[x] + 1.0e-5f;
                        // Adding 1e-5 to both gray values keeps the division finite; when both are
                        // 0, k is exactly 1 and the pixel is unchanged.
                        float Lo = pFinalLine[x] + 1.0e-5f;

                        // The gain that maps the source gray to the final gray, for example Li =
                        // 0.2 and Lo = 0.4 give k ≈ 2.
                        float k = Lo / Li;

                        const float maxLi = 0.007f;
                        // Below 0.007, the gain is pulled toward 1 by weight (Li/maxLi)², which
                        // limits large ratios in near-black pixels. At Li = 0.0035 the weight is
                        // 0.25, giving 0.75 + 0.25k. At Li = maxLi the weight reaches 1, so the
                        // two branches meet.
                        k = Li > maxLi ? k : Lerp(1f, k, (Li / maxLi) * (Li / maxLi));

                        // The same k scales all three channels, which keeps their ratios until
                        // Saturate acts on a channel.
                        pRgbLine[0] = (pRgbLine[0] * k).Saturate();
                        pRgbLine[1] = (pRgbLine[1] * k).Saturate();
                        pRgbLine[2] = (pRgbLine[2] * k).Saturate();

                        // Steps over one interleaved RGB pixel of three floats.
                        pRgbLine += 3;
                    }
                }

                // Gamma is re-applied only after every pixel is scaled, because the gain is
                // applied in linear values.
                IPP.GammaFwd_32f_C3IR(image, image.Stride, image.Bounds, 0, 1);

                // The AC4 copy writes three channels per four-channel destination pixel and leaves
                // the fourth untouched, so the buffer must hold four floats per pixel.
                IPP.Copy_32f_C3AC4R(image, image.Stride, buffer, stride, image.Bounds);
            };
        }
    }

    [SuppressMessage("Microsoft.Performance", "CA1020:AvoidNamespacesWithFewTypes")]
    public class SyntheticExposureBitmap : ChainedBitmap
    {
        private float _exposure;

        private readonly dng_matrix_3by3 _inputMatrix;
        private readonly dng_matrix_3by3 _outputMatrix;

        /// <summary>
        /// Applies the rational tone curve fit.
        /// </summary>
        /// <param name="a">A value.</param>
        /// <returns>The operation result.</returns>
        private dng_vector RrtAndOdtFit(dng_vector a)
        {
            dng_vector numerator = a * (a + 0.0245786) - 9.0537e-05;
            dng_vector denominator = a * (0.983729 * a + 0.432951) + 0.238081;
            return numerator / denominator;
        }

        /// <summary>
        /// Scales a value, converts it to the tone curve space, applies the curve and converts it back.
        /// </summary>
        /// <param name="a">A value.</param>
        /// <returns>The operation result.</returns>
        private dng_vector ToneMap(dng_vector a)
        {
            a *= 1.6666666666666667;
            a = _inputMatrix * a;
            a = RrtAndOdtFit(a);

            a = _outputMatrix * a;
            
            return dng_vector.Saturate(a);
        }

        /// <summary>
        /// Same as ToneMap without Saturate, so results can fall outside the clamped range.
        /// </summary>
        private dng_vector ToneMapUnclamped(dng_vector a)
        {
            a *= 1.6666666666666667;
            a = _inputMatrix * a;
            a = RrtAndOdtFit(a);

            a = _outputMatrix * a;

            return a;
        }

        /// <summary>
        /// Same chain as ToneMapUnclamped without the 5/3 pre-scale.
        /// </summary>
        private dng_vector ToneMapUnscaled(dng_vector a)
        {
            a = _inputMatrix * a;
            a = RrtAndOdtFit(a);

            a = _outputMatrix * a;

            return a;
        }

        /// <summary>
        /// Takes a value already in the curve's space, so the input matrix is skipped.
        /// </summary>
        private dng_vector FitAndConvertBack(dng_vector a)
        {
            a = RrtAndOdtFit(a);

            a = _outputMatrix * a;

            return a;
        }

        /// <summary>
        /// Applies only the output matrix, the last step of the full chain.
        /// </summary>
        private dng_vector ConvertBack(dng_vector a)
        {
            a = _outputMatrix * a;

            return a;
        }

        public SyntheticExposureBitmap(BitmapSource source, double exposure) : base(source)
        {
            _inputMatrix = new dng_matrix_3by3(
                 0.59719, 0.076, 0.0284,
                 0.35458, 0.90834, 0.13383,
                 0.04823, 0.01566, 0.83777);

            _outputMatrix = new dng_matrix_3by3(1.60475,
                                           -0.10208,
                                           -0.00327,
                                           -0.53108,
                                           1.10813,
                                           -0.07276,
                                           -0.07367,
                                           -0.00605,
                                           1.07602);

            _exposure = (float) Pow(2.0, exposure);
        }

        /// <summary>
        /// Gets the format pixel format.
        /// </summary>
        /// <value>The pixel format.</value>
        public override PixelFormat Format
        {
            get
            {
                // Reports single-channel float output regardless of the format of Source.
                return PixelFormats.Gray32Float;
            }
        }
    }
}
