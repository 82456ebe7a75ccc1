/*
 * Extension methods on WPF Thickness: rotating the sides by quarter turns, negating, summing into
 * sizes, arithmetic, and tolerance checks. The comparison methods compare the four sides pairwise
 * with exact double operators. The Any forms need one side to satisfy the operator and the All
 * forms need all four.
 */
#pragma warning disable 1591
namespace System.Windows
{
    public static class ThicknessExtensions
    {
        /// <summary>
        /// Each side takes its clockwise neighbour's value: (1, 2, 3, 4) as left, top, right,
        /// bottom becomes (2, 3, 4, 1).
        /// </summary>
        public static Thickness RotateLeft(this Thickness thickness) => new Thickness(thickness.Top, thickness.Right, thickness.Bottom, thickness.Left);

        /// <summary>
        /// The inverse of RotateLeft: (1, 2, 3, 4) becomes (4, 1, 2, 3).
        /// </summary>
        public static Thickness RotateRight(this Thickness thickness) => new Thickness(thickness.Bottom, thickness.Left, thickness.Top, thickness.Right);

        /// <summary>
        /// Swaps opposite sides, the same as RotateLeft twice: (1, 2, 3, 4) becomes (3, 4, 1, 2).
        /// </summary>
        public static Thickness Rotate180(this Thickness thickness) => new Thickness(thickness.Right, thickness.Bottom, thickness.Left, thickness.Top);

        public static Thickness Opposite(this Thickness thickness) => new Thickness(-thickness.Left, -thickness.Top, -thickness.Right, -thickness.Bottom);

        /// <summary>
        /// Total horizontal and vertical space: (1, 2, 3, 4) gives 4 by 6.
        /// </summary>
        public static Size Size(this Thickness thickness) => new Size(thickness.Left + thickness.Right, thickness.Top + thickness.Bottom);

        public static double Width(this Thickness thickness) => thickness.Left + thickness.Right;

        public static double Height(this Thickness thickness) => thickness.Top + thickness.Bottom;

        public static bool IsClose(this Thickness thickness1, Thickness thickness2) =>
            thickness1.Left.IsClose(thickness2.Left)
            && thickness1.Top.IsClose(thickness2.Top)
            && thickness1.Right.IsClose(thickness2.Right)
            && thickness1.Bottom.IsClose(thickness2.Bottom);

        /// <summary>
        /// Unlike the Any and All comparisons below, each side is tested with IsClose against 0
        /// rather than exactly.
        /// </summary>
        public static bool IsZero(this Thickness thickness1) =>
            thickness1.Left.IsClose(0.0)
            && thickness1.Top.IsClose(0.0)
            && thickness1.Right.IsClose(0.0)
            && thickness1.Bottom.IsClose(0.0);

        public static Thickness Add(this Thickness thickness1, Thickness thickness2) => new Thickness(thickness1.Left + thickness2.Left, thickness1.Top + thickness2.Top, thickness1.Right + thickness2.Right, thickness1.Bottom + thickness2.Bottom);

        public static Thickness Subtract(this Thickness thickness1, Thickness thickness2) => new Thickness(thickness1.Left - thickness2.Left, thickness1.Top - thickness2.Top, thickness1.Right - thickness2.Right, thickness1.Bottom - thickness2.Bottom);

        public static Thickness Scale(this Thickness thickness, double scalar) => new Thickness(thickness.Left * scalar, thickness.Top * scalar, thickness.Right * scalar, thickness.Bottom * scalar);

        /// <summary>
        /// Only strictly positive sides count, so a thickness whose sides are all zero or negative
        /// gives false.
        /// </summary>
        public static bool Any(this Thickness t) => t.Left > 0.0 || t.Top > 0.0 || t.Right > 0.0 || t.Bottom > 0.0;

        /// <summary>
        /// A single zero side makes this false, so (0, 1, 1, 1) passes Any but not All.
        /// </summary>
        public static bool All(this Thickness t) => t.Left > 0.0 && t.Top > 0.0 && t.Right > 0.0 && t.Bottom > 0.0;

        /// <summary>
        /// These comparisons use exact == and &lt; on doubles, with no tolerance.
        /// </summary>
        public static bool EqualsAny(this Thickness left, Thickness right) => left.Left == right.Left || left.Top == right.Top || left.Right == right.Right || left.Bottom == right.Bottom;

        public static bool NotEqualsAny(this Thickness left, Thickness right) => left.Left != right.Left || left.Top != right.Top || left.Right != right.Right || left.Bottom != right.Bottom;

        public static bool LessThanAny(this Thickness left, Thickness right) => left.Left < right.Left || left.Top < right.Top || left.Right < right.Right || left.Bottom < right.Bottom;

        public static bool GreaterThanAny(this Thickness left, Thickness right) => left.Left > right.Left || left.Top > right.Top || left.Right > right.Right || left.Bottom > right.Bottom;

        public static bool LessThanOrEqualAny(this Thickness left, Thickness right) => left.Left <= right.Left || left.Top <= right.Top || left.Right <= right.Right || left.Bottom <= right.Bottom;

        public static bool GreaterThanOrEqualAny(this Thickness left, Thickness right) => left.Left >= right.Left || left.Top >= right.Top || left.Right >= right.Right || left.Bottom >= right.Bottom;

        public static bool EqualsAll(this Thickness left, Thickness right) => left.Left == right.Left && left.Top == right.Top && left.Right == right.Right && left.Bottom == right.Bottom;

        /// <summary>
        /// This is not the negation of EqualsAll: it needs every side to differ. For (1, 2, 3, 4)
        /// against (1, 0, 0, 0), EqualsAny and NotEqualsAny are true and NotEqualsAll is false.
        /// </summary>
        public static bool NotEqualsAll(this Thickness left, Thickness right) => left.Left != right.Left && left.Top != right.Top && left.Right != right.Right && left.Bottom != right.Bottom;

        /// <summary>
        /// When no side is NaN, LessThanAll is the negation of GreaterThanOrEqualAny, and the other
        /// opposite pairs relate the same way.
        /// </summary>
        public static bool LessThanAll(this Thickness left, Thickness right) => left.Left < right.Left && left.Top < right.Top && left.Right < right.Right && left.Bottom < right.Bottom;

        public static bool GreaterThanAll(this Thickness left, Thickness right) => left.Left > right.Left && left.Top > right.Top && left.Right > right.Right && left.Bottom > right.Bottom;

        public static bool LessThanOrEqualAll(this Thickness left, Thickness right) => left.Left <= right.Left && left.Top <= right.Top && left.Right <= right.Right && left.Bottom <= right.Bottom;

        public static bool GreaterThanOrEqualAll(this Thickness left, Thickness right) => left.Left >= right.Left && left.Top >= right.Top && left.Right >= right.Right && left.Bottom >= right.Bottom;
    }
}
#pragma warning restore 1591
