/*
 * Three node states; PartialSelected, value 1, sits between UnSelected at 0 and Selected at 2.
 */
namespace Telranix.SolneVo.Controls;

public enum TreeNodeSelectionState {
    UnSelected,
    PartialSelected,
    Selected,
}
