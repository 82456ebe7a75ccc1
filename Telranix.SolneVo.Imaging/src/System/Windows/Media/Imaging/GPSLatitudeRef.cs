/*
 * Values are the letter codes 'N' (78) and 'S' (83), held as int.
 */
namespace System.Windows.Media.Imaging
{
    public enum GPSLatitudeRef
    {
        North = (int)'N',
        South = (int)'S'
    }
}
