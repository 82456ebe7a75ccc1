namespace Telranix.SolneVo.Imaging.Utils;

/// <summary>
/// One 8-bit pixel in Bgra32 byte order.
/// </summary>
public struct Bgra8
{
    public byte B;
    public byte G;
    public byte R;
    public byte A;
}
