/*
 * Two chained bitmaps for converting between CIE XYZ and CIE L*a*b*. Each accepts only 128-bit
 * float RGB or RGBA sources and keeps a reference white along with the CIE constants epsilon and
 * kappa. Those constants are exposed as public properties so callers can change them after
 * construction. XYZToLabBitmap stores the reciprocals of the white point, while LabToXYZBitmap
 * stores it as given.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class XYZToLabBitmap : ChainedBitmap
    {
        public float kE { get => m_kE; set => m_kE = value; }
        public float kK { get => m_kK; set => m_kK = value; }

        public XYZToLabBitmap(BitmapSource source, float refWhiteX, float refWhiteY, float refWhiteZ) : base(source)
        {
            m_kE = 216.0f / 24389.0f;
            m_kK = 24389.0f / 27.0f;

            // Both Rgb128Float and Rgba128Float pass this check; any other format throws
            // NotImplementedException.
            if (source.Format != PixelFormats.Rgb128Float && source.Format != PixelFormats.Rgba128Float)
                throw new System.NotImplementedException("source.Format must be Rgba128Float");

            // Stores reciprocals of the white point, so a white component of 0.95 is kept as about
            // 1.053.
            m_RefWhiteX = 1f / refWhiteX;
            m_RefWhiteY = 1f / refWhiteY;
            m_RefWhiteZ = 1f / refWhiteZ;
        }

        /// <summary>
        /// Normalizes each component by the matching component of white, then applies a cube root
        /// above kE and the line (kK·t + 16)/116 at or below it. The reference white itself gives
        /// fx = fy = fz = 1, so L = 100 and a = b = 0, while y = 0 gives fy = 16/116 and L = 0.
        /// </summary>
        void xyz2lab(System.Windows.Media.XYZ xyz, ref System.Windows.Media.Lab lab, System.Windows.Media.XYZ white)
        {
            float x = xyz.X / white.X;
            float y = xyz.Y / white.Y;
            float z = xyz.Z / white.Z;
            float fx = (x > kE ? (float)System.Math.Pow(x, 1.0 / 3.0) : (kK * x + 16) / 116);
            float fy = (y > kE ? (float)System.Math.Pow(y, 1.0 / 3.0) : (kK * y + 16) / 116);
            float fz = (z > kE ? (float)System.Math.Pow(z, 1.0 / 3.0) : (kK * z + 16) / 116);
            lab.L = 116 * fy - 16;
            lab.a = 500 * (fx - fy);
            lab.b = 200 * (fy - fz);
        }

        float m_RefWhiteX;
        float m_RefWhiteY;
        float m_RefWhiteZ;

        #region public tweaks

        private float m_kE;                  //  { Intent is 216/24389 }
        private float m_kK;                         //  { Intent is 24389/27 }

        #endregion public tweaks

    }

    public class LabToXYZBitmap : ChainedBitmap
    {
        public float kE { get => m_kE; set => m_kE = value; }
        public float kK { get => m_kK; set => m_kK = value; }
        public float kKE { get => m_kKE; set => m_kKE = value; }

        public LabToXYZBitmap(BitmapSource source, float refWhiteX, float refWhiteY, float refWhiteZ) : base(source)
        {
            m_kE = 216.0f / 24389.0f;
            m_kK = 24389.0f / 27.0f;
            // kKE of 8 equals kK times kE: 24389/27 × 216/24389 = 216/27 = 8.
            m_kKE = 8f;

            if (source.Format != PixelFormats.Rgb128Float && source.Format != PixelFormats.Rgba128Float)
                throw new System.NotImplementedException("source.Format must be Rgba128Float");

            // Unlike XYZToLabBitmap, the white point is stored as given rather than inverted.
            m_RefWhiteX = refWhiteX;
            m_RefWhiteY = refWhiteY;
            m_RefWhiteZ = refWhiteZ;
        }

        float m_RefWhiteX;
        float m_RefWhiteY;
        float m_RefWhiteZ;

        #region public tweaks

        private float m_kE;                  //  { Intent is 216/24389 }
        private float m_kK;                         //  { Intent is 24389/27 }
        private float m_kKE;

        #endregion public tweaks

    }
}
