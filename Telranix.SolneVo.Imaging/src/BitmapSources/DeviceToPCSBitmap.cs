/*
 * Wraps a float RGB bitmap and, each time pixels are copied out, converts them in place from
 * device RGB into a profile connection space. Either constructor decides the path once, from a
 * colour space or an ICC profile, and precomputes what that path needs. The matrix path uses
 * per-channel 1024-entry curve tables and a 3x3 matrix. The mBB path uses optional A, M and B
 * curve tables, a 3D lookup table and a matrix. CopyPixelsCore lets the base class fill the
 * caller's buffer, then applies the precomputed stages in order.
 */
using System;
using System.Colorimetry;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class DeviceToPCSBitmap : ChainedBitmap
    {
        #region Private members

        /// <summary>
        /// Set only by the ICC constructor; stays null for the colour-space constructor, which is
        /// what ConnectionSpace uses to report XYZ.
        /// </summary>
        private ICCProfile m_profile;

        // matrix
        private dng_matrix m_matrix_ToPCS;
        /// <summary>
        /// The three curves feed the red, green and blue tables in that order. The _R field holds
        /// the green curve and _B the blue one.
        /// </summary>
        private dng_1d_function m_1d_function;
        private dng_1d_function m_1d_function_R;
        private dng_1d_function m_1d_function_B;
        /// <summary>
        /// When all channels share one curve these three fields reference the same table instance,
        /// and CopyPixelsCore tests that reference equality to choose a single-curve call.
        /// </summary>
        private dng_1d_table m_table;
        private dng_1d_table m_table_R;
        private dng_1d_table m_table_B;
        /// <summary>
        /// True once any channel got a table; identity curves get no table, so this stays false
        /// when every curve is identity.
        /// </summary>
        private bool m_hasTable;

        // mBB
        private Lut3D m_clut;
        private IccMBB m_mbb;
        /// <summary>
        /// Built only when at least one curve in the matching mBB set is non-identity; when built,
        /// every channel in that set gets a table.
        /// </summary>
        private dng_1d_table[] _curveA;
        private dng_1d_table[] _curveM;
        private dng_1d_table[] _curveB;

        /// <summary>
        /// Fixed at construction; selects which branch CopyPixelsCore runs.
        /// </summary>
        private readonly ProfileType _profileType;
        #endregion

        #region Construction

        /// <summary>
        /// Element-wise equality within IsClose tolerance. Arrays of different length are unequal,
        /// and two empty arrays compare as equal.
        /// </summary>
        internal static bool Compare_TRC(float[] TRC_R, float[] TRC_G)
        {
            if (TRC_R.Length != TRC_G.Length)
                return false;

            for (int i = 0; i < TRC_R.Length; ++i)
            {
                if (!TRC_R[i].IsClose(TRC_G[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Parametric parameter counts 1, 3, 4, 5 and 7 map to the ICC parametric curve types 0 to
        /// 4; any other count, including an empty array, throws. A non-parametric single value is
        /// treated as a gamma exponent and inverted. Longer arrays become a sampled curve.
        /// </summary>
        private dng_1d_function GetCurve(float[] trc, bool isParametric)
        {
            dng_1d_function function;

            if (isParametric)
            {
                if (trc.Length == 1)
                    function = new dng_parametric_curve_type_0(trc[0]);
                else if (trc.Length == 3)
                    function = new dng_parametric_curve_type_1(trc);
                else if (trc.Length == 4)
                    function = new dng_parametric_curve_type_2(trc);
                else if (trc.Length == 5)
                    function = new dng_parametric_curve_type_3(trc);
                else if (trc.Length == 7)
                    function = new dng_parametric_curve_type_4(trc);
                else
                    throw new NotImplementedException("dng_pametric_curve_type_???");
            }
            else
            {
                if (trc.Length == 1)
                    function = new dng_1d_inverse(new dng_function_GammaEncode(trc[0]));
                else
                    function = new dng_gamma_curve(trc);
            }

            return function;
        }

        /// <summary>
        /// Builds a matrix path from a colour space: one inverted gamma shared by all three
        /// channels, and its table only when the gamma is not identity.
        /// </summary>
        public DeviceToPCSBitmap(BitmapSource source, dng_color_space inputSpace)
            : base(source)
        {
            if (source.Format != PixelFormats.Rgb128Float && source.Format != PixelFormats.Rgba128Float)
                throw new NotImplementedException("source.Format must be Rgb128Float or Rgba128Float");

            this._profileType = ProfileType.Matrix;
            this.m_matrix_ToPCS = inputSpace.MatrixToPCS;
            this.m_1d_function = this.m_1d_function_R = this.m_1d_function_B = new dng_1d_inverse(inputSpace.GammaFunction);

            if (!this.m_1d_function.IsIdentity())
            {
                this.m_table = this.m_table_R = this.m_table_B = new dng_1d_table(1024);
                this.m_table.Initialize(this.m_1d_function, false);
                this.m_hasTable = true;
            }
        }


        /// <summary>
        /// Only RGB profiles on float sources are accepted. A profile with a CLUT takes the mBB
        /// path; anything else is read as a matrix/TRC profile.
        /// </summary>
        public DeviceToPCSBitmap(BitmapSource source, ICCProfile profile)
            : base(source)
        {
            if (source.Format != PixelFormats.Rgb128Float && source.Format != PixelFormats.Rgba128Float)
                throw new NotImplementedException("source.Format must be Rgb128Float or Rgba128Float");

            if (profile.ColorSpace != ColorSpaceSignature.rgbData)
                throw new NotImplementedException("profile.ColorSpace must be rgbData");

            this.m_profile = profile;

            // matrix or mBB
            _profileType = profile.IsClut ? ProfileType.mBB : ProfileType.Matrix;

            if (this.ProfileType == ProfileType.Matrix)
            {
                var r = profile.RedPrimary;
                var g = profile.GreenPrimary;
                var b = profile.BluePrimary;

                // Each primary's XYZ forms a column, so multiplying by an RGB vector sums the
                // primaries weighted by channel. For example, pure red (1,0,0) maps to the red
                // primary's XYZ.
                this.m_matrix_ToPCS = new dng_matrix_3by3(
                    r.X, g.X, b.X,
                    r.Y, g.Y, b.Y,
                    r.Z, g.Z, b.Z);

                // Red is compared with green and with blue, so a shared table is built only when
                // all three TRCs match.
                if (Compare_TRC(profile.RedTRC, profile.GreenTRC) && Compare_TRC(profile.RedTRC, profile.BlueTRC))
                {
                    this.m_1d_function = this.m_1d_function_R = this.m_1d_function_B
                        = this.GetCurve(profile.RedTRC, profile.IsRedTRCParametricCurve);

                    if (!this.m_1d_function.IsIdentity())
                    {
                        this.m_table = this.m_table_R = this.m_table_B = new dng_1d_table(1024);
                        this.m_table.Initialize(this.m_1d_function, false);
                        this.m_hasTable = true;
                    }
                }
                else
                {
                    this.m_1d_function = this.GetCurve(profile.RedTRC, profile.IsRedTRCParametricCurve);
                    this.m_1d_function_R = this.GetCurve(profile.GreenTRC, profile.IsGreenTRCParametricCurve);
                    this.m_1d_function_B = this.GetCurve(profile.BlueTRC, profile.IsBlueTRCParametricCurve);

                    // Each channel is checked separately, so a mix of identity and non-identity
                    // curves leaves some table fields null; CopyPixelsCore passes nint.Zero for
                    // those.
                    if (!this.m_1d_function.IsIdentity())
                    {
                        this.m_table = new dng_1d_table(1024);
                        this.m_table.Initialize(this.m_1d_function, false);
                        this.m_hasTable = true;
                    }

                    if (!this.m_1d_function_R.IsIdentity())
                    {
                        this.m_table_R = new dng_1d_table(1024);
                        this.m_table_R.Initialize(this.m_1d_function_R, false);
                        this.m_hasTable = true;
                    }

                    if (!this.m_1d_function_B.IsIdentity())
                    {
                        this.m_table_B = new dng_1d_table(1024);
                        this.m_table_B.Initialize(this.m_1d_function_B, false);
                        this.m_hasTable = true;
                    }
                }
            }
            else
            {
                // Picks the AToB tag for the profile's intent. Absolute colorimetric reads the
                // same tag as relative colorimetric.
                switch (profile.RenderingIntent)
                {
                    case ProfileRenderingIntent.Perceptual:
                        this.m_mbb = profile.AToB0_MBB;
                        break;

                    case ProfileRenderingIntent.RelativeColorimetric:
                        this.m_mbb = profile.AToB1_MBB;
                        break;

                    case ProfileRenderingIntent.Saturation:
                        this.m_mbb = profile.AToB2_MBB;
                        break;

                    case ProfileRenderingIntent.AbsoluteColorimetric:
                        this.m_mbb = profile.AToB1_MBB;
                        break;
                }

                this.m_mbb.SetColorSpaces(profile.ColorSpace, profile.ProfileConnectionColorSpace);

                // With constants, all twelve m_e elements fill a 4by3 matrix; otherwise only the
                // first nine fill a 3by3. An identity matrix leaves m_matrix_ToPCS null, which the
                // mBB branch of CopyPixelsCore tests.
                if (this.m_mbb.Matrix != null && !this.m_mbb.Matrix.IsIdentity())
                {
                    if (this.m_mbb.Matrix.UseConstants)
                    {
                        var m = this.m_mbb.Matrix.m_e;

                        this.m_matrix_ToPCS = new dng_matrix_4by3(
                            m[0], m[1], m[2], m[3],
                            m[4], m[5], m[6], m[7],
                            m[8], m[9], m[10], m[11]);
                    }
                    else
                    {
                        var m = this.m_mbb.Matrix.m_e;

                        this.m_matrix_ToPCS = new dng_matrix_3by3(
                            m[0], m[1], m[2],
                            m[3], m[4], m[5],
                            m[6], m[7], m[8]);
                    }
                }

                if (this.m_mbb.CurvesA != null)
                {
                    if (this.m_mbb.CurvesA.Any(c => !c.IsIdentity()))
                    {
                        this._curveA = this.m_mbb.CurvesA.Select(c =>
                        {
                            var function = new icc_curve_1d_function(c);
                            var table = new dng_1d_table(1024);
                            table.Initialize(function, false);
                            return table;
                        }).ToArray();
                    }
                }

                if (this.m_mbb.CurvesM != null)
                {
                    if (this.m_mbb.CurvesM.Any(c => !c.IsIdentity()))
                    {
                        this._curveM = this.m_mbb.CurvesM.Select(c =>
                        {
                            var function = new icc_curve_1d_function(c);
                            var table = new dng_1d_table(1024);
                            table.Initialize(function, false);
                            return table;
                        }).ToArray();
                    }
                }

                if (this.m_mbb.CurvesB != null)
                {
                    if (this.m_mbb.CurvesB.Any(c => !c.IsIdentity()))
                    {
                        this._curveB = this.m_mbb.CurvesB.Select(c =>
                        {
                            var function = new icc_curve_1d_function(c);
                            var table = new dng_1d_table(1024);
                            table.Initialize(function, false);
                            return table;
                        }).ToArray();
                    }
                }

                if (this.m_mbb.CLUT != null)
                {
                    var clut = this.m_mbb.CLUT;
                    // Tells the 3D table whether its output is Lab, from the profile's connection
                    // space.
                    bool pcsIsLab = profile.ProfileConnectionColorSpace == ColorSpaceSignature.labData;

                    this.m_clut = new Lut3D();
                    this.m_clut.InitFromClut(clut.GridPoints, clut.m_pData, pcsIsLab);
                }
            }
        }
        #endregion

        /// <summary>
        /// The base call fills the buffer first; every later stage rewrites it in place. Only the
        /// stages that exist are applied.
        /// </summary>
        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // The buffer holds just the requested rectangle, so the region given to IPP starts at
            // the origin, not at the source offset.
            var tk_ipp_rect = sourceRect.OffsetTo(0, 0);

            if (this.ProfileType == ProfileType.Matrix)
            {
                if (this.m_hasTable)
                {
                    // Reference equality means one curve serves all channels, so a single table is
                    // applied with Count + 1 entries. Otherwise three per-channel tables are
                    // applied, with nint.Zero for any channel that has none.
                    if (this.m_table != null && this.m_table == m_table_R)
                    {
                        IPP.Curve_32f_AC4IR(buffer, stride, tk_ipp_rect, m_table.Table, m_table.Count + 1, true, true);
                    }
                    else
                    {
                        var tables = new [] {
                            this.m_table?.Table ?? nint.Zero,
                            this.m_table_R?.Table ?? nint.Zero,
                            this.m_table_B?.Table ?? nint.Zero,
                        };

                        IPP.Table_32f_AC4IR(buffer, stride, tk_ipp_rect, tables, 1024);
                    }
                }

                // Curves run before the matrix, because the matrix expects linear values.
                if (!this.m_matrix_ToPCS.IsIdentity())
                {
                    IPP.ColorTwist_32f_AC4IR(buffer, stride, tk_ipp_rect, m_matrix_ToPCS.ToFloat3x4());
                }
            }
            else
            {
                // The mBB stages run in the ICC A-to-B order: A curves, CLUT, M curves, matrix, B
                // curves. A curve set is applied only when it holds exactly three tables.
                if (this._curveA != null && this._curveA.Length == 3)
                {
                    var tables = new[] { this._curveA[0].Table, this._curveA[1].Table, this._curveA[2].Table };
                    IPP.Table_32f_AC4IR(buffer, stride, tk_ipp_rect, tables, 1024);
                }

                if (this.m_clut != null)
                {
                    IPP.LUT3D_32f_AC4IR(buffer, stride, tk_ipp_rect, this.m_clut.Data, this.m_clut.Size, 1.0f, true);
                }

                if (this._curveM != null && this._curveM.Length == 3)
                {
                    var tables = new[] { this._curveM[0].Table, this._curveM[1].Table, this._curveM[2].Table };
                    IPP.Table_32f_AC4IR(buffer, stride, tk_ipp_rect, tables, 1024);
                }

                if (this.m_matrix_ToPCS != null && !this.m_matrix_ToPCS.IsIdentity())
                {
                    var matrix = m_matrix_ToPCS.ToFloat3x4();
                    // Every entry of the flattened matrix, including any offset terms, is scaled
                    // by 65535/32768, about 1.99997. For example, an entry of 0.5 becomes about
                    // 0.99998.
                    float fix = 65535.0f / 32768.0f;
                    for (int i = 0; i < matrix.Length; i++)
                    {
                        matrix[i] = matrix[i] * fix;
                    }
                    IPP.ColorTwist_32f_AC4IR(buffer, stride, tk_ipp_rect, matrix);
                }

                if (this._curveB != null && this._curveB.Length == 3)
                {
                    var tables = new[] { this._curveB[0].Table, this._curveB[1].Table, this._curveB[2].Table };
                    IPP.Table_32f_AC4IR(buffer, stride, tk_ipp_rect, tables, 1024);
                }
            }
        }

        public ProfileType ProfileType => this._profileType;

        /// <summary>
        /// Any connection space other than XYZ is reported as Lab. A colour space (no profile)
        /// converts to the XYZ PCS through its matrix.
        /// </summary>
        public ConnectionSpace ConnectionSpace => this.m_profile == null || this.m_profile.ProfileConnectionColorSpace == ColorSpaceSignature.XYZData ? ConnectionSpace.XYZ : ConnectionSpace.Lab;
    }
}
