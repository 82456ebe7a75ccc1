/*
 * Five positions with explicit values: Left, Center, Right, Top and Bottom, numbered 0 to 4.
 */
namespace Telranix.SolneVo.Controls
{
    public enum PivotPosition
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Top = 3,
        Bottom = 4
    }
}
