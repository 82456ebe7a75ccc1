namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Abstract class representing color in a _dng image.
    /// </summary>
    public abstract class dng_color_space
    {
        /// <summary>
        /// Color space to PCS (profile connection space) matrix.
        /// </summary>
        protected dng_matrix fMatrixToPCS;

        /// <summary>
        /// PCS (profile connection space) to color space matrix.
        /// </summary>
        protected dng_matrix fMatrixFromPCS;

        protected dng_color_space() { }

        /// <summary>
        /// A one-column to-PCS matrix is what makes IsMonochrome true. The from-PCS row keeps only
        /// the second PCS component.
        /// </summary>
        protected void SetMonochrome()
        {
            fMatrixToPCS = dng_xy_coord.PCStoXYZ.AsColumn();
            dng_matrix m = new dng_matrix(1, 3);
            m[0][0] = 0.0;
            m[0][1] = 1.0;
            m[0][2] = 0.0;
            fMatrixFromPCS = m;
        }

        protected void SetMatrixToPCS(dng_matrix_3by3 M)
        {
            // This is the image of color-space white (1, 1, 1) under M, as one sum per row.
            dng_vector_3 white = new dng_vector_3(M * new dng_vector_3(1.0, 1.0, 1.0));

            dng_vector_3 value = dng_xy_coord.PCStoXYZ;

            // Each row is scaled so that white maps exactly onto the PCS white. For example, a row
            // summing to 0.5 is scaled by twice the PCS component.
            double white0 = value[0] / white[0];
            double white1 = value[1] / white[1];
            double white2 = value[2] / white[2];

            dng_matrix_3by3 S = new dng_matrix_3by3(white0, 0.0, 0.0, 0.0, white1, 0.0, 0.0, 0.0, white2);

            fMatrixToPCS = S * M;

            // The inverse is computed from the scaled matrix, so the two conversions stay exact
            // opposites.
            fMatrixFromPCS = dng_matrix.Invert(fMatrixToPCS);
        }

        /// <summary>
        /// Return Color space to PCS (profile connection space) matrix.
        /// </summary>
        public dng_matrix MatrixToPCS => fMatrixToPCS;

        /// <summary>
        /// Return PCS (profile connection space) to color space matrix.
        /// </summary>
        public dng_matrix MatrixFromPCS => fMatrixFromPCS;

        /// <summary>
        /// Return true if color space is monochrome otherwise false.
        /// </summary>
        public bool IsMonochrome => fMatrixToPCS.Cols == 1;

        /// <summary>
        /// Get color space gamma.
        /// </summary>
        public virtual dng_1d_function GammaFunction => dng_1d_identity.Instance;

        /// <summary>
        /// Return true if color space gamma encoding is linear.
        /// </summary>
        public bool IsLinear => GammaFunction.IsIdentity();

        /// <summary>
        /// Returns the gamma encoded value for an input value x.
        /// </summary>
        public double GammaEncode(double x) => GammaFunction.Evaluate(x);

        /// <summary>
        /// Return the inverse of gamma encoding of y.
        /// </summary>
        public double GammaDecode(double y) => GammaFunction.EvaluateInverse(y);

        /// <summary>
        /// Get embedded ICC profile.
        /// </summary>
        public virtual byte[] ICCProfileBytes => null;

    }
}
