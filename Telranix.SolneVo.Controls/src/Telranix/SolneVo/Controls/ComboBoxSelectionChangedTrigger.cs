/*
 * Two triggers for a combo box selection change: on commit, or always.
 */
namespace Telranix.SolneVo.Controls;

public enum ComboBoxSelectionChangedTrigger
{
	Committed,
	Always
}
