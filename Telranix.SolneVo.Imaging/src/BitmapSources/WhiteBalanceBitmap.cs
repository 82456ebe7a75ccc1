/*
 * Shifts the color balance of 128-bit float RGB or RGBA bitmaps by a temperature and a tint,
 * editing in place the pixels the base class copied into the caller's buffer. Per-channel
 * 256-entry tables come from LutExposureBitmap.InterpolateTable with offsets of temperature plus
 * half the tint, minus the tint, and minus the temperature plus half the tint. CopyPixelsCore
 * chooses between per-pixel masks, uniform mask values and no masks. It reuses tables cached from
 * the constructor values wherever the mask values leave them unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Bitmap that modifies the color temperature.
    /// </summary>
    public class WhiteBalanceBitmap : MaskedBitmapEx
    {
        private float m_temperature;
        private float m_tint;
        private Lazy<dng_1d_table> m_lutCyan;
        private Lazy<dng_1d_table> m_lutMagenta;
        private Lazy<dng_1d_table> m_lutYellow;

        public WhiteBalanceBitmap(BitmapSource source, double temperature, double tint = 0.0) : base(source)
        {
            // Any other pixel format is rejected before the fields are set.
            if (source.Format != PixelFormats.Rgb128Float && source.Format != PixelFormats.Rgba128Float)
            {
                throw new ArgumentOutOfRangeException("source.Format");
            }
            m_temperature = (float)temperature;
            m_tint = (float)tint;
            // The tables are built on first use from the stored amounts. For temperature 0.4 and
            // tint 0.2, the offsets are 0.5 for cyan, -0.2 for magenta and -0.3 for yellow.
            m_lutCyan = new Lazy<dng_1d_table>(() => LutExposureBitmap.InterpolateTable(m_temperature + m_tint * 0.5f, 256));
            m_lutMagenta = new Lazy<dng_1d_table>(() => LutExposureBitmap.InterpolateTable(-m_tint, 256));
            m_lutYellow = new Lazy<dng_1d_table>(() => LutExposureBitmap.InterpolateTable(-m_temperature + m_tint * 0.5f, 256));
        }


        /// <summary>
        /// A quadratic in x; at x = 0.31271 it gives about 0.329.
        /// </summary>
        private static float temperatureK(float x)
        {
            return 2.87f * x - 3f * x * x - 0.27509508f;
        }

        /// <summary>
        /// Turns an xy chromaticity into XYZ with Y fixed at 1 and multiplies the result by the
        /// matrix. For x = y = 1/3, X and Z are both 1; y = 0 gives non-finite values.
        /// </summary>
        private static dng_vector IlluminantCoord(float x, float y, dng_matrix_3by3 colormatrix)
        {
            const float Y = 1.0f;
            var X = Y * x / y;
            var Z = Y * (1.0f - x - y) / y;
            var coord = new dng_vector_3(X, Y, Z);
            return dng_vector.Multiply(coord, colormatrix);
        }

        /// <summary>
        /// Moves x down by a tenth of the temperature and y up by a tenth of the tint, then divides
        /// the matrix-mapped D65 white by the mapped target white, channel by channel. For
        /// temperature 0.1 the target x is 0.30271.
        /// </summary>
        private dng_vector uniWhiteBalance(float temperature, float tint, dng_matrix_3by3 colormatrix)
        {
            var x = 0.31271f - temperature * 0.1f;
            var y = temperatureK(x) + tint * 0.1f;
            var neutral = dng_vector.Multiply(colormatrix, dng_xy_coord.XYtoXYZ(dng_xy_coord.D65));
            var coeff = dng_vector.Multiply(colormatrix, dng_xy_coord.XYtoXYZ(new dng_xy_coord(x, y)));
            return new dng_vector_3(neutral.X / coeff.X, neutral.Y / coeff.Y, neutral.Z / coeff.Z);
        }

        #region BitmapSource Overrides


        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // Pixels are copied first, since every path below edits the buffer in place.
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // Get masks
            var hasMaskedTemperature = TryGetMask(sourceRect, MaskSemantic.Temperature, out var temperatureMask, out var temperatureMaskValue);
            var hasMaskedTint = TryGetMask(sourceRect, MaskSemantic.Tint, out var tintMask, out var tintMaskValue);

            // With neither mask found and both amounts zero, the copied pixels are already the
            // result.
            if (!(hasMaskedTemperature || hasMaskedTint) && m_temperature.IsZero() && m_tint.IsZero())
            {
                return;
            }

            // Mask values add to the base amounts and the sums are clamped, so 0.8 plus 0.5
            // becomes 1.0.
            var adjustedTemperature = (m_temperature + temperatureMaskValue).Clamp(-1.0f, 1.0f);
            var adjustedTint = (m_tint + tintMaskValue).Clamp(-1.0f, 1.0f);

            var offsetSourceRect = sourceRect.OffsetTo(0, 0);
            // Per-pixel masks need per-pixel amounts. An image the size of the region is filled
            // with them, with a null mask passing stride 0. That image is then applied through the
            // shared exposure lookup, whose width and height less one are passed as its size.
            if (temperatureMask != null || tintMask != null)
            {
                var map = new IppImage(sourceRect.Width, sourceRect.Height, IppFormat.ippFormat_32f_AC4, default(Int32Thickness), true, "1");
                IPP.CreateMapWhiteBalance_32f_AC4R(map, map.Stride, offsetSourceRect, adjustedTemperature, temperatureMask, temperatureMask?.Stride ?? 0,
                    adjustedTint, tintMask, tintMask?.Stride ?? 0);

                var lut = LutExposureBitmap.exposureAdjustmentLut;
                IPP.ApplyMapWhiteBalance_32f_AC4R(buffer, stride, map, map.Stride, offsetSourceRect, lut, new Int32Size(lut.Width - 1, lut.Height - 1), lut.Stride, true, false);

                map.Dispose();
                return;
            }
            // A uniform tint mask value changes all three offsets, so each table is rebuilt from
            // the adjusted amounts and disposed at the end of this block.
            if (tintMaskValue != 0)
            {
                // 3 LUT-based Exposure
                using var tableCyan = LutExposureBitmap.InterpolateTable(adjustedTemperature + adjustedTint * 0.5f, 256);
                using var tableMagenta = LutExposureBitmap.InterpolateTable(-adjustedTint, 256);
                using var tableYellow = LutExposureBitmap.InterpolateTable(-adjustedTemperature + adjustedTint * 0.5f, 256);
                var tables = new IntPtr[]
                {
                    tableCyan?.Table ?? IntPtr.Zero,
                    tableMagenta?.Table ?? IntPtr.Zero,
                    tableYellow?.Table ?? IntPtr.Zero
                };
                IPP.Table_32f_AC4IR(buffer, stride, offsetSourceRect, tables, 256);
            }
            else if (temperatureMaskValue != 0)
            {
                // 2 LUTs-based Exposure
                using var tableCyan = LutExposureBitmap.InterpolateTable(adjustedTemperature + adjustedTint * 0.5f, 256);
                // Here the tint mask value is zero, so magenta needs only the base tint and the
                // cached table is used; the Lazy owns that table, so it is not disposed.
                var tableMagenta = m_lutMagenta.Value;
                using var tableYellow = LutExposureBitmap.InterpolateTable(-adjustedTemperature + adjustedTint * 0.5f, 256);
                var tables = new IntPtr[]
                {
                    tableCyan?.Table ?? IntPtr.Zero,
                    tableMagenta?.Table ?? IntPtr.Zero,
                    tableYellow?.Table ?? IntPtr.Zero
                };
                IPP.Table_32f_AC4IR(buffer, stride, offsetSourceRect, tables, 256);
            }
            else
            {
                // Fast Table Lookup
                var tables = new IntPtr[]
                {
                    m_lutCyan.Value?.Table ?? IntPtr.Zero,
                    m_lutMagenta.Value?.Table ?? IntPtr.Zero,
                    m_lutYellow.Value?.Table ?? IntPtr.Zero
                };
                // With both mask values zero, the cached tables are reused instead of being
                // rebuilt on each call.
                IPP.Table_32f_AC4IR(buffer, stride, offsetSourceRect, tables, 256);
            }
        }
        #endregion

        #region ILocalAdjustments Members
        /// <summary>
        /// Temperature is listed before Tint, and each entry covers the whole requested rectangle;
        /// without a MaskHelper the list is empty.
        /// </summary>
        public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
        {
            var adjustments = new List<LocalAdjustment>();
            if (MaskHelper?.IsIdentity(sourceRect, MaskSemantic.Temperature) == false)
            {
                adjustments.Add(new LocalAdjustment() { Region = sourceRect, Semantics = MaskSemantic.Temperature });
            }
            if (MaskHelper?.IsIdentity(sourceRect, MaskSemantic.Tint) == false)
            {
                adjustments.Add(new LocalAdjustment() { Region = sourceRect, Semantics = MaskSemantic.Tint });
            }
            return adjustments;
        }
        #endregion
    }
}
