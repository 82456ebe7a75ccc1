/*
 * Unknown is -1, so the four sides run from Left at 0 to Bottom at 3.
 */
namespace Telranix.SolneVo.Controls;

public enum TaskbarPosition {
    Unknown = -1,
    Left,
    Top,
    Right,
    Bottom,
}
