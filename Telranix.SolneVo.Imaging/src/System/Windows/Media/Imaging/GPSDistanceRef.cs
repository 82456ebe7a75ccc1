/*
 * Values are letter codes: 'K' is 75, 'M' is 77 and 'N' is 78.
 */
namespace System.Windows.Media.Imaging
{
    public enum GPSDistanceRef
    {
        Kilometers = (int)'K',
        Miles = (int)'M',
        NauticalMiles = (int)'N'
    }
}
