/*
 * Supplies one shared colour space object. It has a constant 3×3 matrix, the 1.8 encode gamma, and
 * an ICC profile generated on first read.
 */
namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// The ProPhoto RGB colour space (gamma 1.8).
    /// </summary>
    public class dng_space_ProPhoto : dng_color_space
    {
        private static readonly dng_space_ProPhoto _instance = new dng_space_ProPhoto();
        private byte[] _iccProfile;

        protected dng_space_ProPhoto()
        {
            // The rows sum to 0.9642, 1.0000 and 0.8249; the third column adds only 0.0001 to the
            // second row.
            SetMatrixToPCS(new dng_matrix_3by3(0.7977, 0.1352, 0.0313, 0.2880, 0.7119, 0.0001, 0.0000, 0.0000, 0.8249));
        }

        public static dng_space_ProPhoto Instance => _instance;

        public override dng_1d_function GammaFunction => dng_function_GammaEncode_1_8.Instance;

        public override byte[] ICCProfileBytes => _iccProfile ??= dng_icc_profile_writer.Write(this, "ProPhoto RGB");
    }
}
