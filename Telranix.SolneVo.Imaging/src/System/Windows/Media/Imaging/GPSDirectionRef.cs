/*
 * Each value is an ASCII letter code, so 'M' is 77 and 'T' is 84.
 */
namespace System.Windows.Media.Imaging
{
    public enum GPSDirectionRef
    {
        MagneticDirection = (int) 'M',
        TrueDirection = (int) 'T'
    }
}
