namespace Telranix.SolneVo.Imaging.Utils;

/// <summary>
/// One 8-bit colour pixel, stored blue, green, red as in Bgr24.
/// </summary>
public struct Rgb8
{
    public byte B;
    public byte G;
    public byte R;
}
