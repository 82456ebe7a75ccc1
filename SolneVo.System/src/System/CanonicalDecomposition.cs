/*
 * Holds a 2D affine transform as separate components that can be edited one by one and are
 * recomposed into a WPF Matrix on each read of Value. The constructors start from the identity
 * with scales of 1, from a matrix through its composite-transform conversion, or by copying
 * another ICompositeTransform. ApplyRotation uses Value to keep a point fixed while the angle
 * changes.
 */
using System.Windows;
using System.Windows.Media;

namespace System
{
    /// <summary>
    /// A 2D affine transform split into centre, scale, skew and rotation (degrees) and
    /// translation. Value composes them like CompositeTransform: move to the centre, scale, skew,
    /// rotate, move back, translate.
    /// </summary>
    public class CanonicalDecomposition : ICompositeTransform
    {
        public CanonicalDecomposition()
        {
            // Scales start at 1 so that a new instance is the identity; the other components are
            // already 0.
            ScaleX = 1.0;
            ScaleY = 1.0;
        }

        /// <summary>
        /// Decomposes the matrix with a zero centre, as TransformHelper.ConvertToCompositeTransform
        /// does.
        /// </summary>
        public CanonicalDecomposition(Matrix matrix)
            : this(matrix.ConvertToCompositeTransform())
        {
        }

        /// <summary>
        /// Copies all nine values, so later changes to transform do not affect this instance.
        /// </summary>
        public CanonicalDecomposition(ICompositeTransform transform)
        {
            CenterX = transform.CenterX;
            CenterY = transform.CenterY;
            ScaleX = transform.ScaleX;
            ScaleY = transform.ScaleY;
            SkewX = transform.SkewX;
            SkewY = transform.SkewY;
            RotationAngle = transform.RotationAngle;
            TranslationX = transform.TranslationX;
            TranslationY = transform.TranslationY;
        }

        public double CenterX { get; set; }

        public double CenterY { get; set; }

        public double ScaleX { get; set; }

        public double ScaleY { get; set; }

        public double SkewX { get; set; }

        public double SkewY { get; set; }

        public double RotationAngle { get; set; }

        public double TranslationX { get; set; }

        public double TranslationY { get; set; }

        /// <summary>
        /// These point and vector properties wrap the scalar components: each get builds a new
        /// struct, and each set writes both fields.
        /// </summary>
        public Point Center
        {
            get => new Point(CenterX, CenterY);
            set
            {
                CenterX = value.X;
                CenterY = value.Y;
            }
        }

        public Vector Scale
        {
            get => new Vector(ScaleX, ScaleY);
            set
            {
                ScaleX = value.X;
                ScaleY = value.Y;
            }
        }

        public Vector Skew
        {
            get => new Vector(SkewX, SkewY);
            set
            {
                SkewX = value.X;
                SkewY = value.Y;
            }
        }

        public Vector Translation
        {
            get => new Vector(TranslationX, TranslationY);
            set
            {
                TranslationX = value.X;
                TranslationY = value.Y;
            }
        }

        public Matrix Value
        {
            get
            {
                // Each Matrix call appends its operation, so points are transformed in this order;
                // Skew and Rotate take degrees. Example: centre (10,0) and scale 2 map (10,0) to
                // (0,0), then (0,0), then back to (10,0), so the centre stays fixed.
                Matrix matrix = Matrix.Identity;
                matrix.Translate(-CenterX, -CenterY);
                matrix.Scale(ScaleX, ScaleY);
                matrix.Skew(SkewX, SkewY);
                matrix.Rotate(RotationAngle);
                matrix.Translate(CenterX, CenterY);
                matrix.Translate(TranslationX, TranslationY);
                return matrix;
            }
        }

        /// <summary>
        /// Adds angle degrees to the rotation and moves the translation so that pivot keeps its
        /// place.
        /// </summary>
        public void ApplyRotation(double angle, Point pivot)
        {
            // Example: from identity, with pivot (10,0) and angle 90, before is (10,0) and after
            // is (0,10), so the translation becomes (10,-10) and the pivot maps back to (10,0).
            Point before = Value.Transform(pivot);
            RotationAngle += angle;
            Point after = Value.Transform(pivot);
            TranslationX += before.X - after.X;
            TranslationY += before.Y - after.Y;
        }

        /// <summary>
        /// MemberwiseClone is enough because every component is a double, so the copy is
        /// independent.
        /// </summary>
        public CanonicalDecomposition Clone() => (CanonicalDecomposition)MemberwiseClone();
    }
}
