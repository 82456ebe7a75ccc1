/*
 * Default is value 0, then Left is 1 and Collapsed is 2.
 */
namespace Telranix.SolneVo.Controls;

public enum ToggleSwitchContentPosition {
    Default,
    Left,
    Collapsed,
}
