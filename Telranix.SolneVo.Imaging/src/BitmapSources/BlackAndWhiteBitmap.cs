/*
 * Holds a hue-to-luminosity table, a mask flag and a tint color for a bitmap chained onto a
 * source. The constructor precomputes a softened RGBA tint from the tint's saturation and
 * brightness.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class BlackAndWhiteBitmap : ChainedBitmap
    {
        private dng_1d_table m_hueToLuminosityTable;
        private bool m_isMask;
        private Color m_tint;
        /// <summary>
        /// Stays null for a white tint or for one whose saturation times brightness is zero; when
        /// set, its fourth entry is 1.
        /// </summary>
        private float[] m_tintSoftness;

        protected BlackAndWhiteBitmap()
        {
        }

        public BlackAndWhiteBitmap(BitmapSource source, dng_1d_table hueToLuminosityTable, bool isMask, Color tint) : base(source)
        {
            m_hueToLuminosityTable = hueToLuminosityTable;
            m_isMask = isMask;
            m_tint = tint;

            // Compute Tint Softness
            if (m_tint != Colors.White)
            {
                var rgb = new RGB(m_tint.R / 255.0f, m_tint.G / 255.0f, m_tint.B / 255.0f);
                var hsb = new HSB();
                ColorUtility.RgbToHsb(rgb, ref hsb);
                var tintIntensity = hsb.Saturation * hsb.Brightness;
                if (!tintIntensity.IsZero())
                {
                    m_tintSoftness = new float[4] { m_tint.R / 255.0f, m_tint.G / 255.0f, m_tint.B / 255.0f, 1.0f };
                    for (var i = 0; i < 3; i++)
                    {
                        // Each channel moves toward 1 by the weight 1 minus intensity. For an
                        // intensity of 0.25 the weight is 0.75, pulling a channel three quarters
                        // of the way to 1.
                        m_tintSoftness[i] = MathHelper.Lerp(m_tintSoftness[i], 1.0f, 1.0f - tintIntensity);
                    }
                }
            }
        }
    }
}
