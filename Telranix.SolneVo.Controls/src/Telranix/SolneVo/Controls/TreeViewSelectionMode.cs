/*
 * Selection modes None 0, Single 1 and Multiple 2; None is the default.
 */
namespace Telranix.SolneVo.Controls;

public enum TreeViewSelectionMode {
    None,
    Single,
    Multiple,
}
