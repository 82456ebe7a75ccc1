/*
 * Button visibility: Visible is 0, VisibleOnPointerOver is 1 and Collapsed is 2.
 */
namespace Telranix.SolneVo.Controls
{
    public enum PipsPagerButtonVisibility
    {
        Visible = 0,
        VisibleOnPointerOver = 1,
        Collapsed = 2
    }
}
