/*
 * Declares the module's routed UI commands as static properties on a BaseCommands subclass that is
 * parameterised with itself and the module's StringTable. Each property passes EnsureCommand a key
 * string identical to the property's own name, so a property and its key must be renamed together.
 */
using System.Reflection;
using System.Windows.Input;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;

[Obfuscation(Exclude = true, Feature = "-rename")]
public class PhotomontageCommands : BaseCommands<PhotomontageCommands, StringTable>
{
	/// <summary>
	/// Selection keys come first: all, none, previous, next and invert.
	/// </summary>
	public static RoutedUICommand SelectAll => EnsureCommand("SelectAll");

	public static RoutedUICommand SelectNone => EnsureCommand("SelectNone");

	public static RoutedUICommand SelectPrevious => EnsureCommand("SelectPrevious");

	public static RoutedUICommand SelectNext => EnsureCommand("SelectNext");

	public static RoutedUICommand SelectInvert => EnsureCommand("SelectInvert");

	/// <summary>
	/// These three keys share their names with MatchWidthCommand, MatchHeightCommand and
	/// MatchSizeCommand, and they are the strings UndoString produces for those classes.
	/// </summary>
	public static RoutedUICommand MatchWidth => EnsureCommand("MatchWidth");

	public static RoutedUICommand MatchHeight => EnsureCommand("MatchHeight");

	public static RoutedUICommand MatchSize => EnsureCommand("MatchSize");

	/// <summary>
	/// Six alignment keys: one for each side, plus Center and Middle.
	/// </summary>
	public static RoutedUICommand AlignLeft => EnsureCommand("AlignLeft");

	public static RoutedUICommand AlignTop => EnsureCommand("AlignTop");

	public static RoutedUICommand AlignRight => EnsureCommand("AlignRight");

	public static RoutedUICommand AlignBottom => EnsureCommand("AlignBottom");

	public static RoutedUICommand AlignCenter => EnsureCommand("AlignCenter");

	public static RoutedUICommand AlignMiddle => EnsureCommand("AlignMiddle");

	/// <summary>
	/// Stacking-order keys, each a one-step move paired with a move to the end.
	/// </summary>
	public static RoutedUICommand BringToFront => EnsureCommand("BringToFront");

	public static RoutedUICommand BringForward => EnsureCommand("BringForward");

	public static RoutedUICommand SendToBack => EnsureCommand("SendToBack");

	public static RoutedUICommand SendBackward => EnsureCommand("SendBackward");

	/// <summary>
	/// Distribution keys: two by centres and four by sides.
	/// </summary>
	public static RoutedUICommand DistributeHorizontalCenters => EnsureCommand("DistributeHorizontalCenters");

	public static RoutedUICommand DistributeVerticalCenters => EnsureCommand("DistributeVerticalCenters");

	public static RoutedUICommand DistributeLeft => EnsureCommand("DistributeLeft");

	public static RoutedUICommand DistributeTop => EnsureCommand("DistributeTop");

	public static RoutedUICommand DistributeRight => EnsureCommand("DistributeRight");

	public static RoutedUICommand DistributeBottom => EnsureCommand("DistributeBottom");

	/// <summary>
	/// Editing keys for delete, the clipboard and duplicate.
	/// </summary>
	public static RoutedUICommand Delete => EnsureCommand("Delete");

	public static RoutedUICommand Cut => EnsureCommand("Cut");

	public static RoutedUICommand Copy => EnsureCommand("Copy");

	public static RoutedUICommand Paste => EnsureCommand("Paste");

	public static RoutedUICommand Duplicate => EnsureCommand("Duplicate");

	/// <summary>
	/// Grouping keys, in a pair.
	/// </summary>
	public static RoutedUICommand Group => EnsureCommand("Group");

	public static RoutedUICommand Ungroup => EnsureCommand("Ungroup");

	/// <summary>
	/// Font size keys, one for each direction.
	/// </summary>
	public static RoutedUICommand FontIncrease => EnsureCommand("FontIncrease");

	public static RoutedUICommand FontDecrease => EnsureCommand("FontDecrease");

	/// <summary>
	/// Lock keys, a pair for the selection and a pair for everything.
	/// </summary>
	public static RoutedUICommand Lock => EnsureCommand("Lock");

	public static RoutedUICommand Unlock => EnsureCommand("Unlock");

	public static RoutedUICommand LockAll => EnsureCommand("LockAll");

	public static RoutedUICommand UnlockAll => EnsureCommand("UnlockAll");

	/// <summary>
	/// Visibility keys, in the same per-selection and All pattern as the lock keys.
	/// </summary>
	public static RoutedUICommand Show => EnsureCommand("Show");

	public static RoutedUICommand Hide => EnsureCommand("Hide");

	public static RoutedUICommand ShowAll => EnsureCommand("ShowAll");

	public static RoutedUICommand HideAll => EnsureCommand("HideAll");

	/// <summary>
	/// These keys share their names with SetPlaceholderCommand and UnsetPlaceholderCommand, and
	/// UndoString maps those classes to these strings.
	/// </summary>
	public static RoutedUICommand SetPlaceholder => EnsureCommand("SetPlaceholder");

	public static RoutedUICommand UnsetPlaceholder => EnsureCommand("UnsetPlaceholder");

	/// <summary>
	/// Template and text keys.
	/// </summary>
	public static RoutedUICommand LoadTemplate => EnsureCommand("LoadTemplate");

	public static RoutedUICommand SaveAsTemplate => EnsureCommand("SaveAsTemplate");

	public static RoutedUICommand SaveAsText => EnsureCommand("SaveAsText");

	public static RoutedUICommand SaveText => EnsureCommand("SaveText");

	public static RoutedUICommand AddText => EnsureCommand("AddText");

	/// <summary>
	/// A key that shares its name with its property, like every key above.
	/// </summary>
	public static RoutedUICommand ShowInExplorer => EnsureCommand("ShowInExplorer");
}
