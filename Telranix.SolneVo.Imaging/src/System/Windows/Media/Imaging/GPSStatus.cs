/*
 * Values are the letter codes 'A' (65) and 'V' (86).
 */
namespace System.Windows.Media.Imaging
{
    public enum GPSStatus
    {
        MeasurementInProgress = (int) 'A',
        MeasurementInterrupted = (int) 'V'
    }
}
