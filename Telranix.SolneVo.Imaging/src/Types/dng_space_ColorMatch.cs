/*
 * Supplies one shared colour space object. It has a constant 3×3 matrix set in the constructor,
 * the 1.8 encode gamma, and an ICC profile generated on first use.
 */
namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// The ColorMatch RGB colour space (D50-adapted primaries, gamma 1.8).
    /// </summary>
    public class dng_space_ColorMatch : dng_color_space
    {
        private static readonly dng_space_ColorMatch _instance = new dng_space_ColorMatch();
        private byte[] _iccProfile;

        protected dng_space_ColorMatch()
        {
            // The rows sum to 0.9641, 1.0000 and 0.8249, so input (1, 1, 1) maps to that triple.
            SetMatrixToPCS(new dng_matrix_3by3(0.5094, 0.3208, 0.1339, 0.2749, 0.6581, 0.0670, 0.0243, 0.1087, 0.6919));
        }

        public static dng_space_ColorMatch Instance => _instance;

        public override dng_1d_function GammaFunction => dng_function_GammaEncode_1_8.Instance;

        public override byte[] ICCProfileBytes => _iccProfile ??= dng_icc_profile_writer.Write(this, "ColorMatch RGB");
    }
}
