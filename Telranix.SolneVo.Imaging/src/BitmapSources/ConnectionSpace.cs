namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// The profile connection space of an ICC profile, as DeviceToPCSBitmap and PCSToDeviceBitmap
    /// report it.
    /// </summary>
    public enum ConnectionSpace
    {
        XYZ,
        Lab,
    }
}
