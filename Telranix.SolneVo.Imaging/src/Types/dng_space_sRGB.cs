/*
 * Supplies one shared colour space object. It has a constant 3×3 matrix, the sRGB encode gamma,
 * and a lazily built ICC profile.
 */
namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// The sRGB colour space (D50-adapted primaries, sRGB gamma).
    /// </summary>
    public class dng_space_sRGB : dng_color_space
    {
        private static readonly dng_space_sRGB _instance = new dng_space_sRGB();
        private byte[] _iccProfile;

        protected dng_space_sRGB()
        {
            // The rows sum to 0.9643, 1.0000 and 0.8251, so input (1, 1, 1) maps to that triple.
            SetMatrixToPCS(new dng_matrix_3by3(0.4361, 0.3851, 0.1431, 0.2225, 0.7169, 0.0606, 0.0139, 0.0971, 0.7141));
        }

        public static dng_space_sRGB Instance => _instance;

        public override dng_1d_function GammaFunction => dng_function_GammaEncode_sRGB.Instance;

        public override byte[] ICCProfileBytes => _iccProfile ??= dng_icc_profile_writer.Write(this, "sRGB IEC61966-2.1");
    }
}
