/*
 * Lists two header positions, Top and Left, numbered 0 and 1 by default.
 */
namespace Telranix.SolneVo.Controls
{
    public enum FormGroupHeaderPosition
    {
        Top,
        Left
    }
}
