/*
 * A mutable float X/Y pair whose properties read and write internal fields, which code in the same
 * assembly may also set directly.
 */
namespace System.Windows
{
    /// <summary>
    /// Single-precision 2D displacement, the vector counterpart of PointF.
    /// </summary>
    public struct VectorF
    {
        internal float _x;
        internal float _y;

        public VectorF(float x, float y)
        {
            _x = x;
            _y = y;
        }

        public float X
        {
            get => _x;
            set => _x = value;
        }

        public float Y
        {
            get => _y;
            set => _y = value;
        }

        /// <summary>
        /// String interpolation formats with the current culture, so where the decimal separator is
        /// a comma, (1.5, 2) prints as "1,5,2".
        /// </summary>
        public override string ToString() => $"{_x},{_y}";
    }
}
