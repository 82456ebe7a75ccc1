using System.Windows;
using System.Windows.Media;

namespace System
{
    /// <summary>
    /// A transform kept in canonical form (centre, scale, skew, rotation, translation) that can be
    /// edited component by component and turned back into a TransformGroup.
    /// </summary>
    public class CanonicalTransform : ICompositeTransform, ICloneable
    {
        private CanonicalDecomposition decomposition;

        public CanonicalTransform()
        {
            decomposition = new CanonicalDecomposition();
        }

        public CanonicalTransform(Matrix matrix)
        {
            decomposition = new CanonicalDecomposition(matrix);
        }

        /// <summary>
        /// Simple transforms keep their centre; anything else is decomposed from its matrix. A null
        /// transform is the identity.
        /// </summary>
        public CanonicalTransform(Transform transform)
        {
            decomposition = transform == null ? new CanonicalDecomposition() : new CanonicalDecomposition(transform.ConvertToCompositeTransform());
        }

        public CanonicalTransform(ICompositeTransform transform)
        {
            decomposition = new CanonicalDecomposition(transform);
        }

        public CanonicalDecomposition Decomposition => decomposition;

        public double CenterX { get => decomposition.CenterX; set => decomposition.CenterX = value; }

        public double CenterY { get => decomposition.CenterY; set => decomposition.CenterY = value; }

        public Point Center { get => decomposition.Center; set => decomposition.Center = value; }

        public double ScaleX { get => decomposition.ScaleX; set => decomposition.ScaleX = value; }

        public double ScaleY { get => decomposition.ScaleY; set => decomposition.ScaleY = value; }

        public double SkewX { get => decomposition.SkewX; set => decomposition.SkewX = value; }

        public double SkewY { get => decomposition.SkewY; set => decomposition.SkewY = value; }

        public double RotationAngle { get => decomposition.RotationAngle; set => decomposition.RotationAngle = value; }

        public double TranslationX { get => decomposition.TranslationX; set => decomposition.TranslationX = value; }

        public double TranslationY { get => decomposition.TranslationY; set => decomposition.TranslationY = value; }

        public Vector Translation { get => decomposition.Translation; set => decomposition.Translation = value; }

        public Matrix Value => decomposition.Value;

        /// <summary>
        /// Rotates by angle degrees about pivot.
        /// </summary>
        public void ApplyRotation(double angle, Point pivot) => decomposition.ApplyRotation(angle, pivot);

        public object Clone() => new CanonicalTransform(decomposition);
    }
}
