/*
 * The letter codes 'E' (69) and 'W' (87) serve as the values.
 */
namespace System.Windows.Media.Imaging
{
    public enum GPSLongitudeRef
    {
        East = (int)'E',
        West = (int)'W'
    }
}
