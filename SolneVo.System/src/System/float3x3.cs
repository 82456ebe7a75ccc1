using System.Windows;

namespace System
{
    /// <summary>
    /// Single-precision 3x3 matrix in HomographyMatrix's row-vector layout: a point (x, y, 1) times
    /// the matrix gives x' = x*M11 + y*M21 + OffsetX, y' = x*M12 + y*M22 + OffsetY,
    /// w = x*M13 + y*M23 + M33.
    /// </summary>
    public struct float3x3
    {
        public float M11;
        public float M12;
        public float M13;
        public float M21;
        public float M22;
        public float M23;
        public float OffsetX;
        public float OffsetY;
        public float M33;

        public float3x3(float m11, float m12, float m13, float m21, float m22, float m23, float offsetX, float offsetY, float m33)
        {
            M11 = m11;
            M12 = m12;
            M13 = m13;
            M21 = m21;
            M22 = m22;
            M23 = m23;
            OffsetX = offsetX;
            OffsetY = offsetY;
            M33 = m33;
        }

        /// <summary>
        /// The affine WPF matrix, with M13 = M23 = 0 and M33 = 1.
        /// </summary>
        public float3x3(System.Windows.Media.Matrix m)
            : this((float)m.M11, (float)m.M12, 0f, (float)m.M21, (float)m.M22, 0f, (float)m.OffsetX, (float)m.OffsetY, 1f)
        {
        }

        public float Determinant =>
            M11 * (M22 * M33 - M23 * OffsetY)
            - M12 * (M21 * M33 - M23 * OffsetX)
            + M13 * (M21 * OffsetY - M22 * OffsetX);

        /// <summary>
        /// Inverts in place; throws when the determinant is 0.
        /// </summary>
        public void Invert()
        {
            float det = Determinant;
            if (det == 0f)
            {
                throw new InvalidOperationException("Matrix is not invertible");
            }
            float inv = 1f / det;
            float3x3 m = this;
            M11 = (m.M22 * m.M33 - m.M23 * m.OffsetY) * inv;
            M12 = (m.M13 * m.OffsetY - m.M12 * m.M33) * inv;
            M13 = (m.M12 * m.M23 - m.M13 * m.M22) * inv;
            M21 = (m.M23 * m.OffsetX - m.M21 * m.M33) * inv;
            M22 = (m.M11 * m.M33 - m.M13 * m.OffsetX) * inv;
            M23 = (m.M13 * m.M21 - m.M11 * m.M23) * inv;
            OffsetX = (m.M21 * m.OffsetY - m.M22 * m.OffsetX) * inv;
            OffsetY = (m.M12 * m.OffsetX - m.M11 * m.OffsetY) * inv;
            M33 = (m.M11 * m.M22 - m.M12 * m.M21) * inv;
        }

        /// <summary>
        /// Maps a point with the homogeneous divide.
        /// </summary>
        public Point Transform(Point point)
        {
            double w = point.X * M13 + point.Y * M23 + M33;
            return new Point((point.X * M11 + point.Y * M21 + OffsetX) / w, (point.X * M12 + point.Y * M22 + OffsetY) / w);
        }

        /// <summary>
        /// Bounds of the four mapped corners.
        /// </summary>
        public Rect Transform(Rect rect)
        {
            Point p1 = Transform(rect.TopLeft);
            Point p2 = Transform(rect.TopRight);
            Point p3 = Transform(rect.BottomRight);
            Point p4 = Transform(rect.BottomLeft);
            double l = Math.Min(Math.Min(p1.X, p2.X), Math.Min(p3.X, p4.X));
            double t = Math.Min(Math.Min(p1.Y, p2.Y), Math.Min(p3.Y, p4.Y));
            double r = Math.Max(Math.Max(p1.X, p2.X), Math.Max(p3.X, p4.X));
            double b = Math.Max(Math.Max(p1.Y, p2.Y), Math.Max(p3.Y, p4.Y));
            return new Rect(l, t, r - l, b - t);
        }

        /// <summary>
        /// With transpose the rows are the column-vector coefficients {{M11, M21, OffsetX},
        /// {M12, M22, OffsetY}, {M13, M23, M33}} as perspective warps take them; otherwise the
        /// rows are the fields in storage order.
        /// </summary>
        public double[,] ToDoubleArray2D(bool transpose)
        {
            if (transpose)
            {
                return new double[,] { { M11, M21, OffsetX }, { M12, M22, OffsetY }, { M13, M23, M33 } };
            }
            return new double[,] { { M11, M12, M13 }, { M21, M22, M23 }, { OffsetX, OffsetY, M33 } };
        }
    }
}
