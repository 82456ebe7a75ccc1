namespace SolneVo.Imaging
{
    /// <summary>
    /// LibRaw output colour spaces (output_color parameter).
    /// </summary>
    public enum LibRawOutputColorSpace
    {
        Raw = 0,
        sRGB = 1,
        AdobeRGB = 2,
        WideGamutRGB = 3,
        LibRawOutputColorSpace_ProPhotoRGB = 4,
        XYZ = 5,
        ACES = 6,
        DCI_P3 = 7,
        Rec2020 = 8
    }
}
