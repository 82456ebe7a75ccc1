namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.Corrections
{
    /// <summary>
    /// Shape of the in-focus region of the graduated blur (tilt-shift). The panel, the tool, the
    /// adorner and the render chain each name the three shapes in their own words, so the names
    /// of one shape share one value: a linear band (Linear, Gradient, GradientIris), a circle
    /// (Radial, RadialIris) and painted strokes (Custom, Paint, Strokes, RadialWipe). None is
    /// first, so new settings start without blur.
    /// </summary>
    public enum TiltShiftStyle
    {
        None,
        Linear,
        Radial,
        Custom,

        Gradient = Linear,
        GradientIris = Linear,
        RadialIris = Radial,
        Paint = Custom,
        Strokes = Custom,
        RadialWipe = Custom,
    }
}
