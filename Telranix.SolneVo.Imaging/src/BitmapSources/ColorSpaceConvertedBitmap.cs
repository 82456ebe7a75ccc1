/*
 * Converts the pixels of a chained bitmap source from one color space to another, where each side
 * is a DNG color space or an ICC profile. For matrix-based RGB profiles, each constructor builds a
 * 3x3 matrix from source linear RGB through the profile connection space to destination linear
 * RGB, plus a decoding curve and an encoding curve. _Init turns these into 1024-entry lookup
 * tables, or into one combined table or none when the matrix is near identity. For CLUT profiles,
 * a constructor instead sets m_PerformClut and builds a chain of bitmap sources in m_ClutSource
 * that goes device to PCS, optionally between Lab and XYZ, then PCS to device. The static
 * GetICCProfile helpers choose a source profile from color contexts and fall back to sRGB.
 */
using System;
using System.Collections.Generic;
using System.Colorimetry;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// BitmapSource that performs color space conversion.
    /// </summary>
    public class ColorSpaceConvertedBitmap : ChainedBitmap
    {
        #region Fields

        /// <summary>
        /// Output pixel format given to the constructor; Format returns it instead of the source's
        /// format.
        /// </summary>
        private PixelFormat m_format;
        /// <summary>
        /// Lookup table for the first transfer curve, which decodes source values to linear. When
        /// the matrix is dropped it holds both curves combined. It stays null when that curve is
        /// absent or is the identity.
        /// </summary>
        private dng_1d_table m_Table1;
        /// <summary>
        /// Lookup table for the second transfer curve, which encodes linear values for the
        /// destination. It stays null when the matrix is near identity, because the curve is then
        /// folded into m_Table1.
        /// </summary>
        private dng_1d_table m_Table2;
        /// <summary>
        /// Combined 3x3 conversion from source linear RGB to destination linear RGB, or null when
        /// _Init finds it within 1e-8 of identity. On the CLUT route it is left unset.
        /// </summary>
        private dng_matrix m_Matrix;
        /// <summary>
        /// Set only on the CLUT route, where m_ClutSource replaces the matrix and tables.
        /// </summary>
        private bool m_PerformClut;
        /// <summary>
        /// Head of the bitmap chain that performs the CLUT conversion. Each wrapping step replaces
        /// it with a new source that wraps the previous one.
        /// </summary>
        private BitmapSource m_ClutSource;

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves every conversion field at its default, so the instance has no matrix, tables or
        /// CLUT chain until CopyCore assigns them.
        /// </summary>
        protected ColorSpaceConvertedBitmap()
        {
            HookUpEvents();
        }

        /// <summary>
        /// Both sides are DNG color spaces. The matrix is applied right to left: MatrixToPCS takes
        /// source linear RGB to PCS, and MatrixFromPCS takes PCS to final linear RGB. The first
        /// curve inverts the source gamma function to decode, and the second is the final gamma
        /// function that encodes.
        /// </summary>
        public ColorSpaceConvertedBitmap(BitmapSource source, dng_color_space sourceSpace, dng_color_space finalSpace, PixelFormat format)
            : base(source)
        {
            HookUpEvents();
            m_format = format;
            _Init(finalSpace.MatrixFromPCS * sourceSpace.MatrixToPCS, new dng_1d_inverse(sourceSpace.GammaFunction), finalSpace.GammaFunction);
        }

        /// <summary>
        /// Source is an ICC profile and the destination is a DNG color space.
        /// </summary>
        public ColorSpaceConvertedBitmap(BitmapSource source, ICCProfile sourceICCProfile, dng_color_space finalSpace, PixelFormat format, bool isLinear = false)
            : base(source)
        {
            HookUpEvents();
            m_format = format;

            // A CLUT source profile goes through the profile-to-profile pipeline, with the final
            // space expressed as an ICC profile.
            if (sourceICCProfile.IsClut)
            {
                m_PerformClut = true;
                // Wraps the final space's ICC bytes as a profile and delegates to the
                // profile-to-profile constructor. Because the source is CLUT, that constructor
                // takes its CLUT branch. The return leaves the matrix and tables of this instance
                // unset.
                m_ClutSource = new ColorSpaceConvertedBitmap(source, sourceICCProfile, new ICCProfile(finalSpace.ICCProfileBytes), format);
                return;
            }

            string details;

            // Only RGB profiles with colorant primaries can use the matrix route. Anything else
            // throws, and the exception carries the raw profile bytes for diagnosis.
            if (sourceICCProfile.ColorSpace != ColorSpaceSignature.rgbData || sourceICCProfile.IsMatrixEmpty())
            {
                details = $"sourceFormat='{source.Format}' sourceICCProfile='{sourceICCProfile.Description}' finalSpace='{finalSpace}' destFormat='{format}'";
                throw new ColorSpaceConvertedBitmapException($"ICCProfile '{sourceICCProfile.Description}' not supported.",
                    new InvalidOperationException(details)) { ProfileBytes = sourceICCProfile.ProfileBytes };
            }

            var redPrimary = sourceICCProfile.RedPrimary;
            var greenPrimary = sourceICCProfile.GreenPrimary;
            var bluePrimary = sourceICCProfile.BluePrimary;

            // Each column holds one primary's XYZ, so the matrix maps linear RGB to XYZ. For
            // example, (1,0,0) maps to the red primary's X, Y and Z, and (1,1,1) maps to the sum
            // of the three primaries.
            var sourceSpaceMatrixToPCS = new dng_matrix_3by3(
                redPrimary.X, greenPrimary.X, bluePrimary.X,
                redPrimary.Y, greenPrimary.Y, bluePrimary.Y,
                redPrimary.Z, greenPrimary.Z, bluePrimary.Z);

            // Applies source-to-PCS first, then PCS-to-final.
            m_Matrix = finalSpace.MatrixFromPCS * sourceSpaceMatrixToPCS;

            // Only the red tone curve is read, and the green and blue curves are not consulted.
            // The resulting function feeds the single first-curve table.
            var redTrcMatrix = sourceICCProfile.RedTRC;

            dng_1d_function transferFunction = null;

            // The number of parameters selects the ICC parametric curve type: 1 selects type 0, 3
            // selects type 1, 4 selects type 2, 5 selects type 3 and 7 selects type 4. Any other
            // count throws. On the source side the curve is used as is, mapping encoded values to
            // linear.
            if (sourceICCProfile.IsRedTRCParametricCurve)
            {
                if (redTrcMatrix.Length == 1)
                    transferFunction = new dng_parametric_curve_type_0(redTrcMatrix[0]);
                else if (redTrcMatrix.Length == 3)
                    transferFunction = new dng_parametric_curve_type_1(redTrcMatrix);
                else if (redTrcMatrix.Length == 4)
                    transferFunction = new dng_parametric_curve_type_2(redTrcMatrix);
                else if (redTrcMatrix.Length == 5)
                    transferFunction = new dng_parametric_curve_type_3(redTrcMatrix);
                else if (redTrcMatrix.Length == 7)
                    transferFunction = new dng_parametric_curve_type_4(redTrcMatrix);
                else
                    throw new NotImplementedException("dng_pametric_curve_type_???");
            }
            else
            {
                // A single value is a plain gamma exponent, and inverting the gamma encoder turns
                // it into a decoder. A longer array is treated as a sampled curve.
                if (redTrcMatrix.Length == 1)
                    transferFunction = new dng_1d_inverse(new dng_function_GammaEncode(redTrcMatrix[0]));
                else
                    transferFunction = new dng_gamma_curve(redTrcMatrix);
            }

            // The first curve decodes source values using the profile's TRC, and the second
            // re-encodes with the final space's gamma.
            _Init(m_Matrix, transferFunction, finalSpace.GammaFunction);
        }

        /// <summary>
        /// Source is a DNG color space and the destination is an ICC profile. On the matrix route
        /// this mirrors the previous constructor: the destination profile's matrix and curve are
        /// inverted instead of the source's.
        /// </summary>
        public ColorSpaceConvertedBitmap(BitmapSource source, dng_color_space sourceSpace, ICCProfile destICCProfile, PixelFormat format, bool isLinear = false)
            : base(source)
        {
            HookUpEvents();
            m_format = format;

            if (destICCProfile.IsClut)
            {
                m_PerformClut = true;
                m_ClutSource = source;

                // The CLUT chain works in float RGB, so any other format is first converted to
                // Rgb128Float. Rgba128Float is accepted as it is.
                if (source.Format != PixelFormats.Rgb128Float && source.Format != PixelFormats.Rgba128Float)
                {
                    m_ClutSource = new IppFormatConvertedBitmap(m_ClutSource, PixelFormats.Rgb128Float);
                }

                // From this point the chain is treated as XYZ, matching the check below.
                m_ClutSource = new DeviceToPCSBitmap(m_ClutSource, sourceSpace);

                // This profile is built from the source space only to read its illuminant for the
                // XYZ-to-Lab step.
                var sourceICCProfile = new ICCProfile(sourceSpace.ICCProfileBytes);

                // If the destination's PCS is XYZ, no PCS conversion is added. If it is Lab, XYZ
                // is converted to Lab using the source illuminant. Any other PCS throws.
                if ((int)ColorSpaceSignature.XYZData != (int)destICCProfile.ProfileConnectionColorSpace)
                {
                    if ((int)ColorSpaceSignature.labData == (int)destICCProfile.ProfileConnectionColorSpace)
                    {
                        m_ClutSource = new XYZToLabBitmap(m_ClutSource, sourceICCProfile.Illuminant.X, sourceICCProfile.Illuminant.Y, sourceICCProfile.Illuminant.Z);
                    }
                    else
                    {
                        throw new NotImplementedException($"XYZ to {destICCProfile.ProfileConnectionColorSpace} not implemented");
                    }
                }

                m_ClutSource = new PCSToDeviceBitmap(m_ClutSource, destICCProfile);

                // Converts the chain's output to the requested format only when it differs, so the
                // chain's Format ends up equal to m_format.
                if (m_ClutSource.Format != m_format)
                {
                    m_ClutSource = new IppFormatConvertedBitmap(m_ClutSource, m_format);
                }

                return;
            }

            // Only RGB destinations with primaries can use the matrix route; the exception carries
            // the destination profile bytes.
            if (destICCProfile.ColorSpace != ColorSpaceSignature.rgbData || destICCProfile.IsMatrixEmpty())
            {
                string details = $"sourceFormat='{source.Format}' sourceSpace='{sourceSpace}' destICCProfile='{destICCProfile.Description}' destFormat='{format}'";
                throw new ColorSpaceConvertedBitmapException($"ICCProfile '{destICCProfile.Description}' not supported.",
                    new InvalidOperationException(details)) { ProfileBytes = destICCProfile.ProfileBytes };
            }

            var redPrimary = destICCProfile.RedPrimary;
            var greenPrimary = destICCProfile.GreenPrimary;
            var bluePrimary = destICCProfile.BluePrimary;

            // This matrix maps destination linear RGB to XYZ, so it must be inverted to go from
            // PCS to the destination.
            var destSpaceMatrixToPCS = new dng_matrix_3by3(
                redPrimary.X, greenPrimary.X, bluePrimary.X,
                redPrimary.Y, greenPrimary.Y, bluePrimary.Y,
                redPrimary.Z, greenPrimary.Z, bluePrimary.Z);

            dng_matrix destSpaceMatrixToPCS_Inverted = null;

            try
            {
                // A singular matrix, for example one where two primaries are identical, throws
                // ArgumentException. It is rethrown with the nine entries in the message.
                destSpaceMatrixToPCS_Inverted = dng_matrix.Invert(destSpaceMatrixToPCS);
            }
            catch (ArgumentException e)
            {
                var message = $"destICCProfile={destICCProfile.Description} M={redPrimary.X}, {greenPrimary.X}, {bluePrimary.X}, {redPrimary.Y}, {greenPrimary.Y}, {bluePrimary.Y}, {redPrimary.Z}, {greenPrimary.Z}, {bluePrimary.Z}";
                throw new MatrixNotInvertibleException(message, e);
            }

            // Source linear to PCS through the source space, then PCS to destination linear
            // through the inverted destination matrix.
            m_Matrix = destSpaceMatrixToPCS_Inverted * sourceSpace.MatrixToPCS;

            var redTrcMatrix = destICCProfile.RedTRC;

            dng_1d_function transferFunction = null;

            // On the destination side each parametric curve is inverted, so it maps linear values
            // to encoded values. The parameter counts select the same types as on the source side.
            if (destICCProfile.IsRedTRCParametricCurve)
            {
                if (redTrcMatrix.Length == 1)
                    transferFunction = new dng_1d_inverse(new dng_parametric_curve_type_0(redTrcMatrix[0]));
                else if (redTrcMatrix.Length == 3)
                    transferFunction = new dng_1d_inverse(new dng_parametric_curve_type_1(redTrcMatrix));
                else if (redTrcMatrix.Length == 4)
                    transferFunction = new dng_1d_inverse(new dng_parametric_curve_type_2(redTrcMatrix));
                else if (redTrcMatrix.Length == 5)
                    transferFunction = new dng_1d_inverse(new dng_parametric_curve_type_3(redTrcMatrix));
                else if (redTrcMatrix.Length == 7)
                    transferFunction = new dng_1d_inverse(new dng_parametric_curve_type_4(redTrcMatrix));
                else
                    throw new NotImplementedException("dng_pametric_curve_type_???");
            }
            else
            {
                // A single gamma value uses the encoder directly, because encoding is the
                // direction needed here. A sampled curve is inverted.
                if (redTrcMatrix.Length == 1)
                    transferFunction = new dng_function_GammaEncode(redTrcMatrix[0]);
                else
                    transferFunction = new dng_1d_inverse(new dng_gamma_curve(redTrcMatrix));
            }

            // The source space's gamma function is inverted to decode source values to linear, and
            // transferFunction encodes for the destination.
            _Init(m_Matrix, new dng_1d_inverse(sourceSpace.GammaFunction), transferFunction);
        }

        /// <summary>
        /// Both sides are ICC profiles. If either one is CLUT based, the whole conversion goes
        /// through the CLUT chain.
        /// </summary>
        public ColorSpaceConvertedBitmap(BitmapSource source, ICCProfile sourceICCProfile, ICCProfile destICCProfile, PixelFormat format)
            : base(source)
        {
            HookUpEvents();
            m_format = format;

            if (sourceICCProfile.IsClut || destICCProfile.IsClut)
            {
                m_PerformClut = true;
                m_ClutSource = source;

                if (source.Format != PixelFormats.Rgb128Float && source.Format != PixelFormats.Rgba128Float)
                {
                    m_ClutSource = new IppFormatConvertedBitmap(m_ClutSource, PixelFormats.Rgb128Float);
                }

                // Converts device values to the PCS that the source profile declares.
                m_ClutSource = new DeviceToPCSBitmap(m_ClutSource, sourceICCProfile);

                // When the two PCS differ, Lab to XYZ and XYZ to Lab are bridged using the source
                // illuminant; any other pair throws. When they match, values pass straight to
                // PCSToDeviceBitmap.
                if (sourceICCProfile.ProfileConnectionColorSpace != destICCProfile.ProfileConnectionColorSpace)
                {
                    if ((int)ColorSpaceSignature.labData == (int)sourceICCProfile.ProfileConnectionColorSpace
                        && (int)ColorSpaceSignature.XYZData == (int)destICCProfile.ProfileConnectionColorSpace)
                    {
                        m_ClutSource = new LabToXYZBitmap(m_ClutSource, sourceICCProfile.Illuminant.X, sourceICCProfile.Illuminant.Y, sourceICCProfile.Illuminant.Z);
                    }
                    else if ((int)ColorSpaceSignature.XYZData == (int)sourceICCProfile.ProfileConnectionColorSpace
                             && (int)ColorSpaceSignature.labData == (int)destICCProfile.ProfileConnectionColorSpace)
                    {
                        m_ClutSource = new XYZToLabBitmap(m_ClutSource, sourceICCProfile.Illuminant.X, sourceICCProfile.Illuminant.Y, sourceICCProfile.Illuminant.Z);
                    }
                    else
                    {
                        throw new NotImplementedException($"{sourceICCProfile.ProfileConnectionColorSpace} to {destICCProfile.ProfileConnectionColorSpace} not implemented");
                    }
                }

                m_ClutSource = new PCSToDeviceBitmap(m_ClutSource, destICCProfile);

                if (m_ClutSource.Format != m_format)
                {
                    m_ClutSource = new IppFormatConvertedBitmap(m_ClutSource, m_format);
                }

                return;
            }

            string details;

            // Both profiles must pass the matrix-route check, and the source is checked first.
            if (sourceICCProfile.ColorSpace != ColorSpaceSignature.rgbData || sourceICCProfile.IsMatrixEmpty())
            {
                details = $"sourceFormat='{source.Format}' sourceICCProfile='{sourceICCProfile.Description}' destICCProfile='{destICCProfile.Description}' destFormat='{format}'";
                throw new ColorSpaceConvertedBitmapException($"ICCProfile '{sourceICCProfile.Description}' not supported.",
                    new InvalidOperationException(details)) { ProfileBytes = sourceICCProfile.ProfileBytes };
            }

            if (destICCProfile.ColorSpace != ColorSpaceSignature.rgbData || destICCProfile.IsMatrixEmpty())
            {
                details = $"sourceFormat='{source.Format}' sourceICCProfile='{sourceICCProfile.Description}' destICCProfile='{destICCProfile.Description}' destFormat='{format}'";
                throw new ColorSpaceConvertedBitmapException($"ICCProfile '{destICCProfile.Description}' not supported.",
                    new InvalidOperationException(details)) { ProfileBytes = destICCProfile.ProfileBytes };
            }

            var redPrimary = sourceICCProfile.RedPrimary;
            var greenPrimary = sourceICCProfile.GreenPrimary;
            var bluePrimary = sourceICCProfile.BluePrimary;

            var sourceSpaceMatrixToPCS = new dng_matrix_3by3(
                redPrimary.X, greenPrimary.X, bluePrimary.X,
                redPrimary.Y, greenPrimary.Y, bluePrimary.Y,
                redPrimary.Z, greenPrimary.Z, bluePrimary.Z);

            // The primary locals are reused, so from here on they hold the destination's values.
            // The error message below therefore lists the destination matrix.
            redPrimary = destICCProfile.RedPrimary;
            greenPrimary = destICCProfile.GreenPrimary;
            bluePrimary = destICCProfile.BluePrimary;

            var destSpaceMatrixToPCS = new dng_matrix_3by3(
                redPrimary.X, greenPrimary.X, bluePrimary.X,
                redPrimary.Y, greenPrimary.Y, bluePrimary.Y,
                redPrimary.Z, greenPrimary.Z, bluePrimary.Z);

            dng_matrix destSpaceMatrixToPCS_Inverted = null;

            try
            {
                destSpaceMatrixToPCS_Inverted = dng_matrix.Invert(destSpaceMatrixToPCS);
            }
            catch (ArgumentException e)
            {
                var message = $"sourceICCProfile={sourceICCProfile.Description} destICCProfile={destICCProfile.Description} M={redPrimary.X}, {greenPrimary.X}, {bluePrimary.X}, {redPrimary.Y}, {greenPrimary.Y}, {bluePrimary.Y}, {redPrimary.Z}, {greenPrimary.Z}, {bluePrimary.Z}";
                throw new MatrixNotInvertibleException(message, e);
            }

            // Source linear to XYZ, then XYZ to destination linear.
            m_Matrix = destSpaceMatrixToPCS_Inverted * sourceSpaceMatrixToPCS;

            var redTrcSource = sourceICCProfile.RedTRC;
            var redTrcDest = destICCProfile.RedTRC;

            dng_1d_function transferFunction1 = null;
            dng_1d_function transferFunction2 = null;

            // The source curve maps encoded values to linear, and the destination curve below maps
            // linear values to encoded, using the same type-by-count rule.
            if (sourceICCProfile.IsRedTRCParametricCurve)
            {
                if (redTrcSource.Length == 1)
                    transferFunction1 = new dng_parametric_curve_type_0(redTrcSource[0]);
                else if (redTrcSource.Length == 3)
                    transferFunction1 = new dng_parametric_curve_type_1(redTrcSource);
                else if (redTrcSource.Length == 4)
                    transferFunction1 = new dng_parametric_curve_type_2(redTrcSource);
                else if (redTrcSource.Length == 5)
                    transferFunction1 = new dng_parametric_curve_type_3(redTrcSource);
                else if (redTrcSource.Length == 7)
                    transferFunction1 = new dng_parametric_curve_type_4(redTrcSource);
                else
                    throw new NotImplementedException("dng_pametric_curve_type_???");
            }
            else
            {
                if (redTrcSource.Length == 1)
                    transferFunction1 = new dng_1d_inverse(new dng_function_GammaEncode(redTrcSource[0]));
                else
                    transferFunction1 = new dng_gamma_curve(redTrcSource);
            }

            if (destICCProfile.IsRedTRCParametricCurve)
            {
                if (redTrcDest.Length == 1)
                    transferFunction2 = new dng_1d_inverse(new dng_parametric_curve_type_0(redTrcDest[0]));
                else if (redTrcDest.Length == 3)
                    transferFunction2 = new dng_1d_inverse(new dng_parametric_curve_type_1(redTrcDest));
                else if (redTrcDest.Length == 4)
                    transferFunction2 = new dng_1d_inverse(new dng_parametric_curve_type_2(redTrcDest));
                else if (redTrcDest.Length == 5)
                    transferFunction2 = new dng_1d_inverse(new dng_parametric_curve_type_3(redTrcDest));
                else if (redTrcDest.Length == 7)
                    transferFunction2 = new dng_1d_inverse(new dng_parametric_curve_type_4(redTrcDest));
                else
                    throw new NotImplementedException("dng_pametric_curve_type_???");
            }
            else
            {
                if (redTrcDest.Length == 1)
                    transferFunction2 = new dng_function_GammaEncode(redTrcDest[0]);
                else
                    transferFunction2 = new dng_1d_inverse(new dng_gamma_curve(redTrcDest));
            }

            // Passes the combined matrix with the source decoding curve first and the destination
            // encoding curve second.
            _Init(m_Matrix, transferFunction1, transferFunction2);
        }

        #endregion

        #region Init

        /// <summary>
        /// Stores the matrix, then simplifies it. When the matrix is within 1e-8 of identity it is
        /// dropped, and the two curves are concatenated so one table can do the whole conversion.
        /// If that combined curve returns 0.25, 0.5 and 0.75 within 0.001 of themselves, it is
        /// dropped too. Example: sRGB to sRGB decodes and then re-encodes, leaving no matrix and no
        /// tables. When the matrix remains, the curves stay separate because the matrix must act on
        /// linear values between them.
        /// </summary>
        private void _Init(dng_matrix matrix, dng_1d_function transferFunction, dng_1d_function transferFunction2)
        {
            m_Matrix = matrix;

            if (m_Matrix.AlmostIdentity(1e-8))
            {
                m_Matrix = null;

                transferFunction = new dng_1d_concatenate(transferFunction, transferFunction2);
                transferFunction2 = null;

                if (transferFunction.Evaluate(0.25).IsClose(0.25, 0.001f)
                    && transferFunction.Evaluate(0.5).IsClose(0.5, 0.001f)
                    && transferFunction.Evaluate(0.75).IsClose(0.75, 0.001f))
                {
                    transferFunction = null;
                }
            }

            // Transfer tables for each function.

            if (transferFunction != null && !transferFunction.IsIdentity())
            {
                // Each non-identity curve is sampled into a 1024-entry table.
                m_Table1 = new dng_1d_table(1024);

                m_Table1.Initialize(transferFunction, false);
            }

            if (transferFunction2 != null && !transferFunction2.IsIdentity())
            {
                m_Table2 = new dng_1d_table(1024);

                m_Table2.Initialize(transferFunction2, false);
            }
        }

        #endregion

        #region Computing ICCProfiles

        /// <summary>
        /// Returns the first color context whose bytes parse as an ICC profile. A context that
        /// throws is skipped silently. With a null sequence, an empty one, or no parseable profile,
        /// it returns the default profile for Bgr24.
        /// </summary>
        static public ICCProfile GetICCProfile(IEnumerable<ColorContext> colorContexts)
        {
            if (colorContexts != null)
            {
                foreach (var colorContext in colorContexts)
                {
                    try
                    {
                        return new ICCProfile(colorContext.GetProfileBytes());
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            var sRgbColorContext = new ColorContext(PixelFormats.Bgr24);

            return new ICCProfile(sRgbColorContext.GetProfileBytes());
        }

        /// <summary>
        /// A null context becomes a one-element array holding null. Its GetProfileBytes call
        /// throws, the exception is caught, and the result is the Bgr24 fallback profile.
        /// </summary>
        static public ICCProfile GetICCProfile(ColorContext colorContext)
        {
            return GetICCProfile(new[] { colorContext });
        }

        #endregion

        #region BitmapSource Members

        /// <summary>
        /// Reports the target format rather than the source's. For example, a Bgr32 source
        /// converted to Rgb128Float reports Rgb128Float.
        /// </summary>
        public override PixelFormat Format
        {
            get
            {
                return m_format;
            }
        }

        #endregion

        #region Freezable

        /// <summary>
        /// Makes a clone of this instance, copying the <see cref="Freezable.IsFrozen"/> of the original instance.
        /// </summary>
        /// <seealso cref="Freezable.Clone"/>
        new public ColorSpaceConvertedBitmap Clone()
        {
            return (ColorSpaceConvertedBitmap)base.Clone();
        }

        /// <summary>
        /// Makes a clone of this instance, copying the <see cref="Freezable.IsFrozen"/> of the original instance.
        /// </summary>
        /// <seealso cref="Animatable.CloneCurrentValue"/>
        new public ColorSpaceConvertedBitmap CloneCurrentValue()
        {
            return (ColorSpaceConvertedBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// Makes the instance a clone (deep copy) of the specified <see cref="Freezable"/> using base (non-animated) property values.
        /// </summary>
        /// <seealso cref="Freezable.CopyCore"/>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            // The base state is copied first. The cast throws if sourceBitmap is not a
            // ColorSpaceConvertedBitmap.
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            var source = (ColorSpaceConvertedBitmap)sourceBitmap;

            m_format = source.m_format;
            // The lookup tables, matrix and CLUT chain are assigned from the source instance
            // rather than rebuilt.
            m_Table1 = source.m_Table1;
            m_Table2 = source.m_Table2;
            m_Matrix = source.m_Matrix;
            m_PerformClut = source.m_PerformClut;
            m_ClutSource = source.m_ClutSource;
        }

        #endregion
    }
}
