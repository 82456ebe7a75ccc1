namespace System
{
    /// <summary>
    /// CIE standard illuminants; ColorUtility.GetRefWhite gives their white points (XYZ, Y = 1).
    /// </summary>
    public enum Illuminant
    {
        Unknown,
        A,
        B,
        C,
        D50,
        D55,
        D65,
        D75,
        E,
        F2,
        F7,
        F11
    }
}
