namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// The EXIF Orientation tag (0x0112) values.
    /// </summary>
    public enum ExifOrientation : ushort
    {
        Normal = 1,
        FlipHorizontal = 2,
        Rotate180 = 3,
        FlipVertical = 4,
        Transpose = 5,
        Rotate90 = 6,
        Transverse = 7,
        Rotate270 = 8
    }
}
