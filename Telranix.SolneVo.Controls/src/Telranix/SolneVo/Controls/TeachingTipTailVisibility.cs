/*
 * Auto is value 0 and the default; Visible is 1 and Collapsed is 2.
 */
namespace Telranix.SolneVo.Controls;

public enum TeachingTipTailVisibility {
    Auto,
    Visible,
    Collapsed,
}
