namespace System.Windows.Media
{
    public static class MatrixExtensions
    {
        /// <summary>
        /// False for singular matrices, e.g. with a zero scale.
        /// </summary>
        public static bool HasInverse(this Matrix matrix)
        {
            return matrix.HasInverse;
        }

        /// <summary>
        /// The inverse, or the identity when the matrix has none.
        /// </summary>
        public static Matrix SafeInverse(this Matrix matrix)
        {
            if (!matrix.HasInverse)
            {
                return Matrix.Identity;
            }
            matrix.Invert();
            return matrix;
        }

        /// <summary>
        /// Axis-aligned bounds of the transformed rectangle.
        /// </summary>
        public static Rect Transform(this Matrix matrix, Rect rect)
        {
            rect.Transform(matrix);
            return rect;
        }

        /// <summary>
        /// Row-major 2x3 coefficients for column vectors: {{M11, M21, OffsetX}, {M12, M22, OffsetY}}.
        /// </summary>
        public static double[,] AffineCoeffs(this Matrix matrix)
        {
            return new double[2, 3]
            {
                { matrix.M11, matrix.M21, matrix.OffsetX },
                { matrix.M12, matrix.M22, matrix.OffsetY }
            };
        }
    }
}
