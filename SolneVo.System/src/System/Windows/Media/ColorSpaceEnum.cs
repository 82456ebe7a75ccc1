namespace System.Windows.Media
{
    /// <summary>
    /// RGB working spaces known to ColorSpace. Default is sRGB with its piecewise curve; sRGB
    /// itself is not listed in ColorSpace and falls back to Default.
    /// </summary>
    public enum ColorSpaceEnum
    {
        Default,
        AdobeRGB,
        AppleRGB,
        BestRGB,
        BetaRGB,
        BruceRGB,
        CIERGB,
        ColorMatchRGB,
        DonRGB,
        ECIRGB,
        EktaSpacePS5,
        NTSC,
        PalSecam,
        ProPhotoRGB,
        SMPTEC,
        sRGB,
        sRGB_D50,
        WideGamutRGB
    }

    /// <summary>
    /// Chromatic adaptation transforms of ColorMatrix. XYZScaling scales X, Y and Z directly.
    /// </summary>
    public enum AdaptationMethod
    {
        XYZScaling,
        Bradford,
        VonKries
    }
}
