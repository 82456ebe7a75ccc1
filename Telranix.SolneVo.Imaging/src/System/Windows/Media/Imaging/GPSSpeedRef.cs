/*
 * Letter codes as values: 'K' is 75, 'M' is 77, and 'N' (78) means knots.
 */
namespace System.Windows.Media.Imaging
{
    public enum GPSSpeedRef
    {
        KilometersPerHour = (int) 'K',
        MilesPerHour = (int) 'M',
        Knots = (int) 'N'

    }
}
