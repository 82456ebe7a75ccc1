/*
 * Four compass letters with implicit values: W 0, E 1, N 2, S 3.
 */
namespace Telranix.SolneVo.Imaging.Xmp.Schemas
{
    public enum GPSCoordinateK
    {
        W,
        E,
        N,
        S
    }
}
