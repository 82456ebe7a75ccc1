namespace Telranix.SolneVo.Controls;

/// <summary>
/// None is the zero value; the rest follow drag then drop order, with DragVisualQuery last.
/// </summary>
public enum DragStatus
{
	None,
	DragQuery,
	DragInProgress,
	DragComplete,
	DragCancel,
	DropDestinationQuery,
	DropSourceQuery,
	DropPossible,
	DropImpossible,
	DropComplete,
	DropCancel,
	DragVisualQuery,
	/// <summary>
	/// Names used by drop targets: Accepted is the completed drop, DragContinue the moment the
	/// source supplies its drag cue.
	/// </summary>
	Accepted = DropComplete,
	DragContinue = DragVisualQuery
}
