namespace System.Windows.Media
{
    /// <summary>
    /// Interpolation from the previous key to a key. TCBSpline uses the key's tension, continuity
    /// and bias, HermiteSpline and BezierSpline its tangents, Bezier its handles. Smooth is a TCB
    /// spline with the default parameters (Catmull-Rom) and SCurve a Hermite spline with the
    /// default flat tangents (ease in and out on every segment).
    /// </summary>
    public enum EnvelopeShape
    {
        TCBSpline,
        HermiteSpline,
        BezierSpline,
        Linear,
        Stepped,
        Bezier,
        Smooth = TCBSpline,
        SCurve = HermiteSpline
    }

    /// <summary>
    /// What an envelope gives before its first key or after its last one.
    /// </summary>
    public enum EnvelopeBehavior
    {
        Reset,
        Constant,
        Repeat,
        Oscillate,
        OffsetRepeat,
        Linear
    }
}
