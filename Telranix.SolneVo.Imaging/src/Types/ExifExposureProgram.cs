/*
 * EXIF ExposureProgram values stored as uint; 0 is Unknown, and 1 to 8 name the program modes.
 */
namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// EXIF ExposureProgram tag (System.Photo.ExposureProgram).
    /// </summary>
    public enum ExifExposureProgram : uint
    {
        Unknown = 0,
        Manual = 1,
        Normal = 2,
        AperturePriority = 3,
        ShutterPriority = 4,
        Creative = 5,
        Action = 6,
        Portrait = 7,
        Landscape = 8
    }
}
