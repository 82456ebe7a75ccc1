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
	DragVisualQuery
}
