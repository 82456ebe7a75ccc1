/*
 * Supplies one shared colour space object. Its constructor loads a fixed 3×3 matrix, its gamma is
 * the 2.2 encode function, and its ICC profile is built lazily.
 */
namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// The Adobe RGB (1998) colour space (D50-adapted primaries, gamma 2.2).
    /// </summary>
    public class dng_space_AdobeRGB : dng_color_space
    {
        private static readonly dng_space_AdobeRGB _instance = new dng_space_AdobeRGB();
        private byte[] _iccProfile;

        protected dng_space_AdobeRGB()
        {
            // The rows sum to 0.9642, 1.0000 and 0.8250, so input (1, 1, 1) maps to that triple.
            SetMatrixToPCS(new dng_matrix_3by3(0.6097, 0.2053, 0.1492, 0.3111, 0.6257, 0.0632, 0.0195, 0.0609, 0.7446));
        }

        public static dng_space_AdobeRGB Instance => _instance;

        public override dng_1d_function GammaFunction => dng_function_GammaEncode_2_2.Instance;

        public override byte[] ICCProfileBytes => _iccProfile ??= dng_icc_profile_writer.Write(this, "Adobe RGB (1998)");
    }
}
