/*
 * Values are digit characters, so TwoDimensional is 50 ('2'), not 2.
 */
namespace System.Windows.Media.Imaging
{
    public enum GPSMeasureMode
    {
        TwoDimensional = '2',
        ThreeDimensional = '3'
    }
}
