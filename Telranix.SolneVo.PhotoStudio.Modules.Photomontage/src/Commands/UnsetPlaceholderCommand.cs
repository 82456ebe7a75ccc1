/*
 * Reverses SetPlaceholderCommand by overriding Placeholder to false, so the inherited test accepts
 * only marked elements and Execute clears the flag under its own undo label.
 */
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;

public class UnsetPlaceholderCommand : SetPlaceholderCommand
{
	public override bool Placeholder => false;

	protected override string UndoDescription => StringTable.UndoUnit_UnsetPlaceholder;

	public UnsetPlaceholderCommand(PhotomontageViewModel vm)
		: base(vm)
	{
	}
}
