/*
 * Auto, value 0, is the default; Top and Bottom are 1 and 2.
 */
namespace Telranix.SolneVo.Controls;

public enum TeachingTipHeroContentPlacementMode {
    Auto,
    Top,
    Bottom
}
