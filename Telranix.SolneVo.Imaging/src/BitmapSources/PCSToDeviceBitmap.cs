/*
 * Converts a bitmap whose 128-bit float pixels hold profile connection space values into device
 * RGB, transforming them in place each time pixels are copied. A constructor taking a DNG colour
 * space or an ICC RGB profile builds everything ahead of time: a matrix, 1024-entry curve tables
 * and, for CLUT profiles, a 3D lookup table. ProfileType, set once by the constructor, decides
 * which of two pipelines CopyPixelsCore runs. Matrix profiles apply the matrix and then the
 * per-channel tables. CLUT profiles run the chosen BToA element's curves, matrix, curves, CLUT and
 * curves in that order.
 */
using Telranix.SolneVo.Imaging.BitmapSources;
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Colorimetry;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
  /// <summary>
  /// Converts a PCS (CIE XYZ-based or CIE Lab-based) BitmapSource to a device specific representation using a specified ICC Color Profile or DNG ColorSpace.
  /// </summary>
  /// <remarks>
  /// The <see cref="ICCProfile.ProfileConnectionColorSpace"/> of the ICC Color Profile determines how bitmap data in PCS colorspace is converted
  /// to an device specific colorspace (e.g. RGB or CMYK).
  /// RGB profiles should use a XYZ Profile Connection Space, other profiles should use a Lab Profile Connection Space according to ICC specifications.
  /// </remarks>
  /// <seealso cref="DeviceToPCSBitmap"/>
  public class PCSToDeviceBitmap : ChainedBitmap
  {
    #region Lazy Initialization Class

    /// <summary>
    /// Stays null after the DNG constructor; ConnectionSpace then reports XYZ.
    /// </summary>
    private ICCProfile profile;

    /// <summary>
    /// Converts PCS values to linear device values in the matrix pipeline; in the CLUT pipeline it
    /// stays null when the BToA element has no matrix.
    /// </summary>
    private dng_matrix matrix_m_p;
    private dng_1d_function gamma_r_linearize;
    private dng_1d_function gamma_g_linearize;
    private dng_1d_function gamma_b_linearize;
    /// <summary>
    /// When all three channels share one curve, these three fields point to the same table
    /// instance, and CopyPixelsCore tests that by reference to pick a single-curve call.
    /// </summary>
    private dng_1d_table table_r_linearize;
    private dng_1d_table table_g_linearize;
    private dng_1d_table table_b_linearize;
    /// <summary>
    /// Set only when at least one linearize table was built, so identity curves cost no pass over
    /// the pixels.
    /// </summary>
    private bool flagMatrixGammaColorLookup;
    /// <summary>
    /// Built only from the chosen BToA element's CLUT.
    /// </summary>
    private Lut3D lut_AB;

    /// <summary>
    /// Going by the constructor, tables_r_process holds the element's CurvesA, tables_g_process its
    /// CurvesB and tables_b_process its CurvesM. Each stays null when its whole curve set is
    /// identity.
    /// </summary>
    private dng_1d_table[] tables_r_process;
    private dng_1d_table[] tables_g_process;
    private dng_1d_table[] tables_b_process;

    /// <summary>
    /// The BToA element chosen by rendering intent, with its colour spaces set before any of its
    /// parts are read.
    /// </summary>
    IccMBB destMbb;

    #endregion
    #region Constructor (BitmapSource source, DngColorSpace outputSpace)

    /// <summary>
    /// Builds the function that maps linear values to encoded device values for one TRC. Parametric
    /// curves are picked by parameter count (1, 3, 4, 5 or 7 for types 0 to 4) and wrapped in an
    /// inverse; any other count throws. Non-parametric input with one value uses
    /// dng_function_GammaEncode as is, while a sampled curve is inverted.
    /// </summary>
    private dng_1d_function GetGammaFunction(float[] gammaParams, bool isParametricCurve)
    {
      dng_1d_function gammaFunction;

      if (isParametricCurve)
      {
        if (gammaParams.Length == 1)
          gammaFunction = new dng_1d_inverse(new dng_parametric_curve_type_0(gammaParams[0]));
        else if (gammaParams.Length == 3)
          gammaFunction = new dng_1d_inverse(new dng_parametric_curve_type_1(gammaParams));
        else if (gammaParams.Length == 4)
          gammaFunction = new dng_1d_inverse(new dng_parametric_curve_type_2(gammaParams));
        else if (gammaParams.Length == 5)
          gammaFunction = new dng_1d_inverse(new dng_parametric_curve_type_3(gammaParams));
        else if (gammaParams.Length == 7)
          gammaFunction = new dng_1d_inverse(new dng_parametric_curve_type_4(gammaParams));
        else
          throw new NotImplementedException(string.Format("dng_pametric_curve_type_???"));
      }
      else
      {
        if (gammaParams.Length == 1)
          gammaFunction = new dng_function_GammaEncode(gammaParams[0]);
        else
          gammaFunction = new dng_1d_inverse(new dng_gamma_curve(gammaParams));
      }
      
      return gammaFunction;
    }

    /// <summary>
    /// profile stays null here, and one gamma function serves all three channels.
    /// </summary>
    public PCSToDeviceBitmap(BitmapSource source, dng_color_space outputSpace)
      : base(source)
    {
      if (source.Format != PixelFormats.Rgb128Float && source.Format != PixelFormats.Rgba128Float)
        throw new NotImplementedException("source.Format must be Rgb128Float or Rgba128Float");

      this.ProfileType = ProfileType.Matrix;

      this.matrix_m_p = outputSpace.MatrixFromPCS;
      this.gamma_r_linearize = this.gamma_g_linearize = this.gamma_b_linearize = outputSpace.GammaFunction;

      // An identity gamma builds no table and leaves the flag false, so CopyPixelsCore applies
      // only the matrix.
      if (!this.gamma_r_linearize.IsIdentity())
      {
        this.table_r_linearize = this.table_g_linearize = this.table_b_linearize = new dng_1d_table(1024);
        this.table_r_linearize.Initialize(this.gamma_r_linearize, false);
        this.flagMatrixGammaColorLookup = true;
      }
    }

    #endregion
    #region InitFromClut

    /// <summary>
    /// Returns null when there are no dimensions. It needs three equal grid sizes, so { 17, 17, 17
    /// } gives a 17-point cube. 16-bit data wins over 8-bit data, and when both are null an
    /// uninitialised Lut3D comes back.
    /// </summary>
    internal static Lut3D GenerateLutFromCLUT(byte[] Dimensions, byte[] iccCLUT8, ushort[] iccCLUT16, bool bFromFileCLUT)
    {
      if (Dimensions == null)
        return null;

      if (Dimensions.Length != 3)
        throw new NotImplementedException("CLUT must be 3 dimensions: " + string.Join(", ", Dimensions));

      if (Dimensions[0] != Dimensions[1] || Dimensions[0] != Dimensions[2])
        throw new NotImplementedException("CLUT must be cube: " + string.Join(", ", Dimensions));

      Lut3D Lut = new Lut3D();
      if (iccCLUT16 != null)
        Lut.InitFromClut(Dimensions[0], iccCLUT16, bFromFileCLUT);
      else if (iccCLUT8 != null)
        Lut.InitFromClut(Dimensions[0], iccCLUT8, bFromFileCLUT);
      return Lut;
    }
    #endregion

    #region InitGammaFunctions

    /// <summary>
    /// Unlike GetGammaFunction, parametric curves here are not inverted, while a single gamma value
    /// is wrapped in an inverse. isParametricCurve needs at least as many entries as gammaParams.
    /// Null parameters give a null array.
    /// </summary>
    internal static void InitGammaFunctions(float[][] gammaParams, bool[] isParametricCurve, out dng_1d_function[] gammaFunctions)
    {
      if (gammaParams == null)
      {
        gammaFunctions = null;
        return;
      }

      int count = gammaParams.Length;
      gammaFunctions = new dng_1d_function[count];
      for (int i = 0; i < count; i++)
      {
        float[] g = gammaParams[i];
        if (isParametricCurve[i])
        {
          if (g.Length == 1)
            gammaFunctions[i] = new dng_parametric_curve_type_0(g[0]);
          else if (g.Length == 3)
            gammaFunctions[i] = new dng_parametric_curve_type_1(g);
          else if (g.Length == 4)
            gammaFunctions[i] = new dng_parametric_curve_type_2(g);
          else if (g.Length == 5)
            gammaFunctions[i] = new dng_parametric_curve_type_3(g);
          else if (g.Length == 7)
            gammaFunctions[i] = new dng_parametric_curve_type_4(g);
          else
            throw new NotImplementedException(string.Format("dng_pametric_curve_type_???"));
        }
        else
        {
          if (g.Length == 1)
            gammaFunctions[i] = new dng_1d_inverse(new dng_function_GammaEncode(g[0]));
          else
            gammaFunctions[i] = new dng_gamma_curve(g);
        }
      }
    }

    #endregion

    #region Translate matrix constants from float[] to dng_matrix

    /// <summary>
    /// Reads the first twelve values row by row into a 4-by-3 matrix, so the array needs at least
    /// twelve entries; null gives null.
    /// </summary>
    internal static dng_matrix GenerateMatrixFromMatrix(float[] matrixValues, bool invert = false)
    {
      if (matrixValues == null)
        return null;

      var source = new dng_matrix_4by3(
         matrixValues[0], matrixValues[1], matrixValues[2],
         matrixValues[3], matrixValues[4], matrixValues[5],
         matrixValues[6], matrixValues[7], matrixValues[8],
         matrixValues[9], matrixValues[10], matrixValues[11]);

      if (invert)
        return dng_matrix.Invert(source);

      return source;
    }

    /// <summary>
    /// Samples the curve into 1024 entries, the table length every Table_32f_AC4IR call in
    /// CopyPixelsCore passes.
    /// </summary>
    private static dng_1d_table LinearizeIccCurve(IccCurve curve)
    {
      var table = new dng_1d_table(1024);
      table.Initialize(new icc_curve_1d_function(curve), false);
      return table;
    }

    /// <summary>
    /// Only RGB device profiles are accepted. Matrix/TRC profiles use the inverted primaries matrix
    /// and inverted TRCs, and CLUT profiles use a BToA element.
    /// </summary>
    public PCSToDeviceBitmap(BitmapSource source, ICCProfile profile)
      : base(source)
    {
      if (source.Format != PixelFormats.Rgb128Float && source.Format != PixelFormats.Rgba128Float)
        throw new NotImplementedException("source.Format must be Rgb128Float or Rgba128Float");

      if (profile.ColorSpace != ColorSpaceSignature.rgbData)
        throw new NotImplementedException("profile.ColorSpace must be rgbData");

      this.profile = profile;
      this.ProfileType = profile.IsClut ? ProfileType.Clut : ProfileType.Matrix;
      if (this.ProfileType == ProfileType.Matrix)
      {
        XYZ r = profile.RedPrimary;
        XYZ g = profile.GreenPrimary;
        XYZ b = profile.BluePrimary;

        // The primaries form the columns, so linear RGB (1, 0, 0) maps to the red primary's XYZ.
        // The inverse therefore maps that XYZ back to (1, 0, 0).
        var matrix = new dng_matrix_3by3(
          r.X, g.X, b.X,
          r.Y, g.Y, b.Y,
          r.Z, g.Z, b.Z);

        this.matrix_m_p = dng_matrix.Invert(matrix);

        // Equal TRCs share one function and one table, which lets CopyPixelsCore use the
        // single-curve path.
        if (DeviceToPCSBitmap.Compare_TRC(profile.RedTRC, profile.GreenTRC) && DeviceToPCSBitmap.Compare_TRC(profile.RedTRC, profile.BlueTRC))
        {
          this.gamma_r_linearize = this.gamma_g_linearize = this.gamma_b_linearize = GetGammaFunction(profile.RedTRC, profile.IsRedTRCParametricCurve);
          if (!this.gamma_r_linearize.IsIdentity())
          {
            this.table_r_linearize = this.table_g_linearize = this.table_b_linearize = new dng_1d_table(1024);
            this.table_r_linearize.Initialize(gamma_r_linearize, false);
            this.flagMatrixGammaColorLookup = true;
          }
        }
        else
        {
          this.gamma_r_linearize = GetGammaFunction(profile.RedTRC, profile.IsRedTRCParametricCurve);
          this.gamma_g_linearize = GetGammaFunction(profile.GreenTRC, profile.IsGreenTRCParametricCurve);
          this.gamma_b_linearize = GetGammaFunction(profile.BlueTRC, profile.IsBlueTRCParametricCurve);

          // A channel whose curve is identity keeps a null table, and CopyPixelsCore passes
          // IntPtr.Zero for it.
          if (!this.gamma_r_linearize.IsIdentity())
          {
            this.table_r_linearize = new dng_1d_table(1024);
            this.table_r_linearize.Initialize(gamma_r_linearize, false);
            this.flagMatrixGammaColorLookup = true;
          }

          if (!this.gamma_g_linearize.IsIdentity())
          {
            this.table_g_linearize = new dng_1d_table(1024);
            this.table_g_linearize.Initialize(gamma_g_linearize, false);
            this.flagMatrixGammaColorLookup = true;
          }

          if (!this.gamma_b_linearize.IsIdentity())
          {
            this.table_b_linearize = new dng_1d_table(1024);
            this.table_b_linearize.Initialize(gamma_b_linearize, false);
            this.flagMatrixGammaColorLookup = true;
          }
        }
      }
      else
      {
        // Absolute colorimetric reads the same BToA1 element as relative colorimetric.
        switch (profile.RenderingIntent)
        {
          case ProfileRenderingIntent.Perceptual:
            destMbb = profile.BToA0_MBB;
            break;
          case ProfileRenderingIntent.RelativeColorimetric:
            destMbb = profile.BToA1_MBB;
            break;
          case ProfileRenderingIntent.Saturation:
            destMbb = profile.BToA2_MBB;
            break;
          case ProfileRenderingIntent.AbsoluteColorimetric:
            destMbb = profile.BToA1_MBB;
            break;
        }

        destMbb.SetColorSpaces(profile.ProfileConnectionColorSpace, profile.ColorSpace);

        if (destMbb.Matrix != null)
        {
          // With constants the matrix is read as twelve values (4-by-3), otherwise as nine
          // (3-by-3); both are inverted before use.
          if (destMbb.Matrix.UseConstants)
          {
            var matrix_e = destMbb.Matrix.m_e;
            var matrix = new dng_matrix_4by3(
            matrix_e[0], matrix_e[1], matrix_e[2],
            matrix_e[3], matrix_e[4], matrix_e[5],
            matrix_e[6], matrix_e[7], matrix_e[8],
            matrix_e[9], matrix_e[10], matrix_e[11]);
            this.matrix_m_p = dng_matrix.Invert(matrix);
          }
          else
          {
            var matrix_e = destMbb.Matrix.m_e;
            var matrix = new dng_matrix_3by3(
              matrix_e[0], matrix_e[1], matrix_e[2],
              matrix_e[3], matrix_e[4], matrix_e[5],
              matrix_e[6], matrix_e[7], matrix_e[8]);
            this.matrix_m_p = dng_matrix.Invert(matrix);
          }
        }

        // A set is converted only if some curve in it is not identity. Every curve in the set is
        // then sampled, identity ones included, so CopyPixelsCore gets one table per channel.
        if (destMbb.CurvesA != null)
          if (destMbb.CurvesA.Any(c => !c.IsIdentity()))
            tables_r_process =
            (from c in destMbb.CurvesA select LinearizeIccCurve(c)).ToArray()
            ;

        if (destMbb.CurvesM != null)
          if (destMbb.CurvesM.Any(c => !c.IsIdentity()))
            tables_b_process =
            (from c in destMbb.CurvesM select LinearizeIccCurve(c)).ToArray()
            ;

        if (destMbb.CurvesB != null)
          if (destMbb.CurvesB.Any(c => !c.IsIdentity()))
            tables_g_process =
            (from c in destMbb.CurvesB select LinearizeIccCurve(c)).ToArray()
            ;

        if (destMbb.CLUT != null)
        {
          IccCLUT CLUT = destMbb.CLUT;
          this.lut_AB = new Lut3D();
          // The Lab flag is passed only when the profile's connection space is Lab.
          this.lut_AB.InitFromClut(CLUT.GridPoints, CLUT.m_pData, profile.ProfileConnectionColorSpace == ColorSpaceSignature.labData);
        }
      }
    }
    #endregion

    #region CopyPixelsCore

    /// <summary>
    /// The base class first fills the buffer with the source pixels, and every stage then rewrites
    /// it in place. The AC4 calls walk four floats per pixel, which matches both accepted 128-bit
    /// formats.
    /// </summary>
    protected override void CopyPixelsCore(System.Windows.Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
      base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

      // The buffer starts at the requested rectangle's first pixel, so the region is moved to the
      // origin.
      var newRoi = sourceRect.OffsetTo(0, 0);

      if (this.ProfileType == ProfileType.Matrix)
      {
        // Applying the matrix before the tables converts PCS to linear RGB first and then encodes
        // each channel.
        if (!this.matrix_m_p.IsIdentity())
          IPP.ColorTwist_32f_AC4IR(buffer, stride, newRoi, this.matrix_m_p.ToFloat3x4());

        if (this.flagMatrixGammaColorLookup)
        {
          // A shared table is applied as one curve with Count + 1 points. Otherwise each channel
          // gets its own table, and a null table goes in as IntPtr.Zero.
          if (this.table_r_linearize != null && this.table_r_linearize == this.table_g_linearize && this.table_g_linearize == this.table_b_linearize)
            IPP.Curve_32f_AC4IR(buffer, stride, newRoi, this.table_r_linearize.Table, this.table_r_linearize.Count + 1, true, true);
          else
            IPP.Table_32f_AC4IR(buffer, stride, newRoi, new IntPtr[] { this.table_r_linearize == null ? IntPtr.Zero : this.table_r_linearize.Table, this.table_g_linearize == null ? IntPtr.Zero : this.table_g_linearize.Table, this.table_b_linearize == null ? IntPtr.Zero : this.table_b_linearize.Table }, 1024);
        }
      }
      else
      {
        // Each curve stage runs only when its set holds exactly three tables; the B curves come
        // first.
        if (this.tables_g_process != null && this.tables_g_process.Length == 3)
          IPP.Table_32f_AC4IR(buffer, stride, newRoi, new IntPtr[] { tables_g_process[0].Table, tables_g_process[1].Table, tables_g_process[2].Table }, 1024);

        // apply matrix constant
        if (this.matrix_m_p != null && !this.matrix_m_p.IsIdentity())
        {
            var coeff = this.matrix_m_p.ToFloat3x4();
            // 65535 / 32768 is about 1.99997, and all twelve coefficients, offsets included, are
            // scaled by it. A coefficient of 0.5 becomes about 0.99998.
            float factor = 65535f / 32768f;
            for (int i = 0; i < coeff.Length; i++)
              coeff[i] *= factor;
            IPP.ColorTwist_32f_AC4IR(buffer, stride, newRoi, coeff);
        }

         //apply curvesM for each color
        if (this.tables_b_process != null && this.tables_b_process.Length == 3)
          IPP.Table_32f_AC4IR(buffer, stride, newRoi, new IntPtr[] { tables_b_process[0].Table, tables_b_process[1].Table, tables_b_process[2].Table }, 1024);

        // The CLUT runs after the M curves and before the A curves, which are last.
        if (this.lut_AB != null)
          IPP.LUT3D_32f_AC4IR(buffer, stride, newRoi, this.lut_AB.Data, this.lut_AB.Size, 1.0f, true);

        if (this.tables_r_process != null && this.tables_r_process.Length == 3)
          IPP.Table_32f_AC4IR(buffer, stride, newRoi, new IntPtr[] { tables_r_process[0].Table, tables_r_process[1].Table, tables_r_process[2].Table }, 1024);
      }
    }

    #endregion

    #region Properties
    /// <summary>
    /// Set only by the constructors, and it selects the pipeline in CopyPixelsCore.
    /// </summary>
    public ProfileType ProfileType { get; }
    #endregion

    #region ConnectionSpace

    /// <summary>
    /// Gets the Profile Connection Color Space of the underlying ICC Color Profile.
    /// </summary>
    public ConnectionSpace ConnectionSpace
    {
      get
      {
        // Any connection space other than XYZ is reported as Lab. After the DNG constructor,
        // profile is null and the colour space converts from the XYZ PCS through its matrix.
        if (profile == null || profile.ProfileConnectionColorSpace == ColorSpaceSignature.XYZData)
          return ConnectionSpace.XYZ;

        return ConnectionSpace.Lab;
      }
    }

    #endregion
  }
}
