namespace System.Windows.Media
{
    /// <summary>
    /// A 2D transform held as centre, scale, skew (degrees), rotation (degrees) and translation,
    /// composed in that order into Value.
    /// </summary>
    public interface ICompositeTransform
    {
        double CenterX { get; set; }
        double CenterY { get; set; }
        double ScaleX { get; set; }
        double ScaleY { get; set; }
        double SkewX { get; set; }
        double SkewY { get; set; }
        double RotationAngle { get; set; }
        double TranslationX { get; set; }
        double TranslationY { get; set; }
        Matrix Value { get; }
    }
}
