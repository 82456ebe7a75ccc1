/*
 * Three coordinate formats with fixed values 0, 1 and 2.
 */
namespace System.Windows.Media.Imaging
{
    public enum GPSCoordinatesFormat
    {
        Degrees = 0,
        Minutes = 1,
        Seconds = 2
    }

}
