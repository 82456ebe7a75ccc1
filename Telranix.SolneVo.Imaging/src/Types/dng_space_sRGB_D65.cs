namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// sRGB primaries with their D65 (unadapted) matrix, rows scaled to the PCS white; sRGB gamma.
    /// </summary>
    public class dng_space_sRGB_D65 : dng_color_space
    {
        private static readonly dng_space_sRGB_D65 _instance = new dng_space_sRGB_D65();
        private byte[] _iccProfile;

        protected dng_space_sRGB_D65()
        {
            SetMatrixToPCS(new dng_matrix_3by3(0.4124, 0.3576, 0.1805, 0.2126, 0.7152, 0.0722, 0.0193, 0.1192, 0.9505));
        }

        public static dng_space_sRGB_D65 Instance => _instance;

        public override dng_1d_function GammaFunction => dng_function_GammaEncode_sRGB.Instance;

        public override byte[] ICCProfileBytes => _iccProfile ??= dng_icc_profile_writer.Write(this, "sRGB D65");
    }
}
